// Stand-in for the LWF runtime's movie (LWF.LWF) and its property (position).
namespace LWF
{
    public class LWF
    {
        public readonly Property property = new Property();
    }

    public class Property
    {
        public float x, y;
        public void Move(float x, float y) { this.x += x; this.y += y; }
    }
}
