// Stand-in for the Scaling library: ScaleImage, a Lanczos (a = 3) resize of SColor pixels.
using System;

namespace Scaling
{
	public class ScaleImage
	{
		readonly SColor[] _pixels;
		readonly int _width;
		readonly int _height;

		public ScaleImage(SColor[] pixels, int width)
		{
			_pixels = pixels;
			_width = width;
			_height = (0 < width) ? pixels.Length / width : 0;
		}

		// Rows of width pixels in, rows of newWidth pixels out: horizontal pass, then vertical.
		public SColor[] ScaleLanczos(int newWidth, int newHeight)
		{
			var rows = Resample(_pixels, _width, _height, newWidth, true);
			var result = Resample(rows, newWidth, _height, newHeight, false);
			for (int i = 0; i < result.Length; i++)
			{
				ref SColor c = ref result[i];
				c = new SColor(Clamp(c.r), Clamp(c.g), Clamp(c.b), Clamp(c.a));
			}
			return result;
		}

		static float Clamp(float v)
		{
			return (v < 0f) ? 0f : (1f < v) ? 1f : v;
		}

		static double Kernel(double x)
		{
			if (x == 0.0)
			{
				return 1.0;
			}
			if (3.0 <= Math.Abs(x))
			{
				return 0.0;
			}
			double px = Math.PI * x;
			return 3.0 * Math.Sin(px) * Math.Sin(px / 3.0) / (px * px);
		}

		// Resizes w x h pixels to size along x (horiz) or y; the kernel widens when shrinking.
		static SColor[] Resample(SColor[] src, int w, int h, int size, bool horiz)
		{
			int n = horiz ? w : h;
			int lines = horiz ? h : w;
			var dst = new SColor[horiz ? size * h : w * size];
			if (n == 0)
			{
				return dst;
			}
			double scale = (double)n / size;
			double stretch = Math.Max(scale, 1.0);
			double support = 3.0 * stretch;
			for (int i = 0; i < size; i++)
			{
				double center = (i + 0.5) * scale - 0.5;
				int first = (int)Math.Ceiling(center - support);
				int last = (int)Math.Floor(center + support);
				var weights = new double[last - first + 1];
				double total = 0.0;
				for (int j = first; j <= last; j++)
				{
					total += weights[j - first] = Kernel((j - center) / stretch);
				}
				for (int line = 0; line < lines; line++)
				{
					double r = 0.0, g = 0.0, b = 0.0, a = 0.0;
					for (int j = first; j <= last; j++)
					{
						int k = Math.Min(Math.Max(j, 0), n - 1);
						SColor c = src[horiz ? line * w + k : k * w + line];
						double wt = weights[j - first];
						r += c.r * wt;
						g += c.g * wt;
						b += c.b * wt;
						a += c.a * wt;
					}
					dst[horiz ? line * size + i : i * w + line] = new SColor((float)(r / total), (float)(g / total), (float)(b / total), (float)(a / total));
				}
			}
			return dst;
		}
	}
}
