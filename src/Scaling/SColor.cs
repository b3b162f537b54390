/*
 * A mutable RGBA float color that Add can accumulate and Divide can scale down, for example to
 * average several colors. Equality compares all four channels.
 */
namespace Scaling
{
    public struct SColor
    {
        public float r;

        public float g;
        public float b;
        public float a;

        // Constructor
    
        public SColor(float _r, float _g, float _b, float _a)
        {
            this.r = _r;
            this.g = _g;
            this.b = _b;
            this.a = _a;
        }

        // Methods
        public void Add(SColor _c)
        {
            this.r += _c.r;

            this.g += _c.g;
            this.b += _c.b;
            this.a += _c.a;
        }
    

        public void Divide(float _divisor)
        {
            // Dividing by zero gives infinity or NaN under float rules rather than throwing.
            this.r /= _divisor;

            this.g /= _divisor;
            this.b /= _divisor;
            this.a /= _divisor;
        }
    
        public override bool Equals(object obj)
        {
            return (obj is SColor) && ((SColor) obj).r == this.r && ((SColor) obj).g == this.g && ((SColor) obj).b == this.b && ((SColor) obj).a == this.a;
        }
    
    
        public override int GetHashCode()
        {
            // Each channel is scaled by 255 and placed in its own byte, with alpha lowest and red
            // highest. For example, opaque white sums 255 + (255<<8) + (255<<16) + (255<<24),
            // which wraps to -1.
            var hash = (int) (this.a*255f);
            hash = hash + ((int) (this.g*255f) << 8);
            hash = hash + ((int) (this.b*255f) << 16);
            return hash + ((int) (this.r*255f) << 24);
        }

    }

}
