/*
 * Resizes Color32 pixel arrays with Lanczos filtering. It converts them to SColor values from 0 to
 * 1, hands them to ScaleImage with the source width, and converts the result back.
 */
using Scaling;
using UnityEngine;

public class ScaleUnityTexture{
	
	public static Color32[] ScaleLanczos(Color32[] _bytes, int _width, int _targetWidth, int _targetHeight){
		 SColor[] colors = ScaleUnityTexture.GetColors (_bytes);

		 ScaleImage image = new ScaleImage (colors ,_width);

		 colors = image.ScaleLanczos (_targetWidth, _targetHeight);

		return ScaleUnityTexture.GetColors (colors) ;
	}
    public static Color32[] GetColors(SColor[] _colors){
        Color32[] colors = new Color32[_colors.Length];
        for (int i = 0; i < _colors.Length; i++) {
        ref Color32 c = ref colors [i];
        // The byte cast truncates, so a channel of 0.999 becomes 254 (254.745 cut down) rather
        // than 255.
        c = new Color32 ((byte)(_colors[i].r*255), (byte)(_colors[i].g*255), (byte)(_colors[i].b*255), (byte)(_colors[i].a*255));
        }
        return colors;
    }
    public static SColor[] GetColors(Color32[] _bytes)
    {
        SColor[] colors = new SColor[_bytes.Length];
        for (int i = 0; i < _bytes.Length; i++)
        {
            ref SColor c = ref colors[i];
            c = new SColor(_bytes[i].r/255f, _bytes[i].g/255f, _bytes[i].b/255f, _bytes[i].a/255f);
        }
        return colors;
    }
}
