// Stand-in for the LWF runtime's movie (LWF.LWF) and its property (position); holds the loaded data.
namespace LWF
{
    public class LWF
    {
        public readonly byte[] data;
        public readonly Property property = new Property();
        public LWF(byte[] data) { this.data = data; }
    }

    public class Property
    {
        public float x, y;
        public void Move(float x, float y) { this.x += x; this.y += y; }
    }
}
