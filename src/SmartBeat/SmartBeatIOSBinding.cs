/*
 * Declares the SmartBeat binding class, which holds no members here.
 */
namespace SmartBeat
{
	public class SmartBeatIOSBinding
	{
	}
}
