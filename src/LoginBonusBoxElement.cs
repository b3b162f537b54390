using UnityEngine;

/// <summary>
/// ボーナスボックスの1箱オブジェクトのスクリプト
/// </summary>
public class LoginBonusBoxElement : MonoBehaviour {
	/// <summary>
	/// 箱の状態
	/// </summary>
	public enum BoxType {
		Still,			//箱はそのまま
		Opened,			//箱が空いている
	}

	[SerializeField] private GameObject _ParticleObject;	//箱空け用パーティクルオブジェクト	

    private void Start(){
		// The particles stay hidden until OpenBox so boxes created already open do not burst.
		_ParticleObject.SetActive(false);
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	/// <param name="type">箱の状態</param>
	public void Initialize(BoxType type) {
		var animation = GetComponent<Animation>();
		if (type == BoxType.Opened) {
			//箱を開いた状態に
			animation["open"].time = animation.clip.length;
			animation.Play();
		}else if (type == BoxType.Still) {
			animation.Stop();
		}
		gameObject.SetActive(true);
	}

	/// <summary>
	/// 箱を開ける時に実行される
	/// </summary>
	public void OpenBox() {
		_ParticleObject.SetActive(true);
		GetComponent<Animation>().Play();
	}
}
