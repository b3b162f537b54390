public class AssetBundleVersion: UnityEngine.ScriptableObject
{
	public string[]paths;

	public int[]versions;

	/// <summary>
	/// get the crc of assetbundle at path.
	/// </summary>
	/// <returns>CRC. return 0 if path is not found.</returns>
	public uint GetCRC(string path)
	{
		// BinarySearch needs paths in the order Sort() leaves them, so call Sort after editing the
		// arrays.
		int index=System.Array.BinarySearch(paths,path);

		// The stored int is cast to uint with its bits kept. An unknown path gives 0.
		if(0<=index)
			return (uint)versions[index];
		else
			return 0;
	}

	/// <summary>
	///Sort paths by string comparison
	/// </summary>
	public void Sort()
	{
		string[]sortedPath=new string[paths.Length];
		int[]sortedVession=new int[paths.Length];

		System.Array.Copy(paths,sortedPath,paths.Length);
		System.Array.Sort(sortedPath);

		for(int i=0;i<paths.Length;i++)
		{
			// Each version moves to the sorted slot of its path, so the two arrays stay paired.
			int sortIndex=System.Array.BinarySearch(sortedPath,paths[i]);
			sortedVession[sortIndex]=versions[i];
		}

		paths=sortedPath;
		versions=sortedVession;
	}
}
