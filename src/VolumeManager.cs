using UnityEngine;

/// <summary>
/// 音量スケールの値を管理
/// </summary>

public class VolumeManager
{
	private const int _MaxSysVolume = 100;

    private int _Volume;
    public int Volume
    {
        get {return _Volume;}
        set {_Volume = value;}
    }

    public int DefaultVolume
    {
        // The default is the upper limit, not any stored volume.
        get { return _MaxVolume; }
    }
    

    /// <summary>
    /// 最小値
    /// </summary>
    private int _MinVolume;

    /// <summary>
    /// 最大値
    /// </summary>
    private int _MaxVolume = 100;
    

    /// <summary>
    /// Callers must pass maxVolume different from minVolume, or the slider value divides by zero.
    /// </summary>
    public VolumeManager(int minVolume , int maxVolume )
    {
        _MaxVolume = maxVolume;
        _MinVolume = minVolume;
    }
    
    public float GetFloatValue()
    {
        // Always divides by the fixed 100, whatever the configured range.
        return (float)this._Volume / _MaxSysVolume;
    }

    public float GetSliderValue()
    {
        return (float)(_Volume - _MinVolume ) / (_MaxVolume - _MinVolume);
    }

    public int GetValue( float floatVolume )
    {
        // Truncates toward zero before adding the minimum back, so it is the inverse of
        // GetSliderValue up to truncation.
        return (int)( floatVolume * (_MaxVolume - _MinVolume) ) + _MinVolume;
    }
}
