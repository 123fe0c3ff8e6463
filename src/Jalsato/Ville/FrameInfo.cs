/*
 * Data holders for one animation frame: its mesh, event names, program objects and frame number,
 * with `next` linking the frames into a chain. `MeshProgramObject` holds a size, position, scale,
 * skew and translation, all set by its constructor.
 */
using UnityEngine;

namespace Jalsato.Ville
{
public class FrameInfo{
    public MeshInfo meshInfo;
    public string[] events;
    public MeshProgramObjects programObjects;
    public int frameNumber;
    public FrameInfo next;
}

public class MeshProgramObject{
    public int Width;
    public int Height;
    public float X;
    public float Y;
    public float ScaleX;
    public float ScaleY;
    public float Skew0;
    public float Skew1;
    public float TranslateX;
    public float TranslateY;
    public MeshProgramObject(int w,int h,float x,float y,float scaleX,float scaleY,float skew0,float skew1,float translateX,float translateY){
        this.Width = w;
        this.Height = h;
        this.X = x;
        this.Y = y;
        this.ScaleX = scaleX;
        this.ScaleY = scaleY;
        this.Skew0 = skew0;
        this.Skew1 = skew1;
        this.TranslateX = translateX;
        this.TranslateY = translateY;
    }
}
}
