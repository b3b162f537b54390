/// <summary>
/// Xorshift generator over four 32-bit state words; seed fills them through a linear congruential
/// chain and discards 40 outputs, and the range overloads reduce rand() by modulo.
/// </summary>
public class CRandom
{
	public CRandom()
	{
		seed(1);
	}

	public void seed(uint s)
	{
		m_RndX = s * 69069 + 1;
		m_RndY = m_RndX * 69069 + 1;
		m_RndZ = m_RndY * 69069 + 1;
		m_RndW = m_RndZ * 69069 + 1;
		for (int i = 0; i < 40; ++i)
		{
			rand();
		}
	}
	public uint rand()
	{
		uint t;
		// XorShift
		t = (m_RndX ^ (m_RndX << 11));
		m_RndX = m_RndY;
		m_RndY = m_RndZ;
		m_RndZ = m_RndW;
		return (m_RndW = ((m_RndW ^ (m_RndW >> 19)) ^ (t ^ (t >> 8))));
	}
	public uint rand(uint N) // このNは使用しない数
	{
		return rand() % N;
	}
	public uint rand(uint min, uint max)
	{
		// Inclusive bounds: rand(3, 5) is 3 + rand() % 3, giving 3 to 5.
		return min + rand(max - min + 1);
	}
	private uint m_RndX;
	private uint m_RndY;
	private uint m_RndZ;
	private uint m_RndW;
};
