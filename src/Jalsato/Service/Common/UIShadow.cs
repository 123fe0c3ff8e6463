/*
 * Draws a soft shadow by stamping the graphic's mesh 32 times in rings around an offset point,
 * each copy tinted with shadowColor. ModifyMesh reads the triangle stream and ModifyVertices walks
 * the rings. ApplyShadow writes each copy and pushes the untouched mesh to the end of the list, so
 * it is drawn above its shadows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Common
{
  /// <summary>
  /// 影UI
  /// 円状の影をかける。
  /// </summary>
  public class UIShadow : BaseMeshEffect
  {
    public ViewController controller;
    public Widget widget;

    //影の段数
    private const int circleCount = 4;
    // 最初の影を何個生成するか
    private const int firstSample = 2;
    // 何個ずつ増えていくか
    private const int sampleIncrement = 4;

    /// <summary>
    /// 影の角度
    /// </summary>
    public float angle;
    /// <summary>
    /// 影を出現させる距離
    /// </summary>
    public float distance;

    /// <summary>
    /// 影の色
    /// </summary>
    public Color shadowColor = new Color(0f, 0f, 0f, 0.5f);

    /// <summary>
    /// 影の太さ
    /// </summary>
    public float size = 1;

    /// <summary>
    /// グラフィックのアクティブ判定
    /// </summary>
    public bool useGraphicAlpha = true;

    protected UIShadow() { }

    /// <summary>
    /// メッシュの修正
    /// </summary>
    /// <param name="vertexHelper"></param>
    public override void ModifyMesh(VertexHelper vertexHelper)
    {
      if (!IsActive())
        return;
      List<UIVertex> verts = new List<UIVertex>();
      vertexHelper.GetUIVertexStream(verts);

      ModifyVertices(verts);

      vertexHelper.Clear();
      vertexHelper.AddUIVertexTriangleStream(verts);
    }

    /// <summary>
    /// 頂点の修正
    /// 影分頂点情報を追加し、影色で塗る。
    /// </summary>
    /// <param name="verts"></param>
    public void ModifyVertices(List<UIVertex> verts)
    {
      if (!IsActive())
        return;
      int steps = 32; 
      // Four rings of 2, 6, 10 and 14 samples make 32 copies, so the final list holds the original
      // count times 33.
      verts.Capacity = verts.Count * (steps + 1);
      int endPoint = verts.Count; // ApplyShadowの引数に渡す終了地点
      int startPoint = 0; // ApplyShadowの引数に渡す開始地点
      int loopCount = firstSample;
      float incrementSizeX = size / circleCount;
      float incrementSizeY = size / circleCount;
      int id = 0;

      // Offset of the ring centre: angle 90 and distance 5 give about (0, 5), straight up.
      Vector3 offset = distance * (Quaternion.AngleAxis(angle, Vector3.forward) * new Vector3(1, 0, 0));
      for (int i = 1; i <= circleCount; i++)
      {
        // Ring i has radius size / 4 * i, so the outermost ring lies at size.
        float dist_x = incrementSizeX * i;
        float dist_y = incrementSizeY * i;
        float f = (2.0f * Mathf.PI) / loopCount;
        // Odd rings start half a step round, so ring 1 with 2 samples starts at 90 degrees and
        // neighbouring rings are staggered.
        float initAngle = (i % 2) * f * 0.5f;
        for (int j = 0; j < loopCount; j++)
        {
          // Each pass covers the next block of the original vertex count, which holds the copy
          // appended by the previous pass.
          int newEndPoint = startPoint + endPoint;
          float tmp_x = dist_x * Mathf.Cos(initAngle);
          float tmp_y = dist_y * Mathf.Sin(initAngle);
          ApplyShadow(verts, shadowColor, startPoint, newEndPoint, tmp_x + offset.x, tmp_y + offset.y);
          startPoint = newEndPoint;
          initAngle += f;
          id++;
        }
        loopCount += sampleIncrement;
      }
    }

    /// <summary>
    /// 渡されたX,Y位置から影を生成する
    /// </summary>
    /// <param name="verts">vertex List</param>
    /// <param name="color">影の色</param>
    /// <param name="start">開始地点</param>
    /// <param name="end">終了位置</param>
    /// <param name="x">生成するX位置用</param>
    /// <param name="y">生成するY位置用</param>
    protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
    {
      UIVertex vt;
      int capacity = verts.Count + (end - start);
      if (verts.Capacity < capacity)
        verts.Capacity = capacity;

      for (int i = start; i < end; ++i)
      {
        vt = verts[i];
        // The unchanged vertex goes to the end first; the slot at i is then overwritten with the
        // shifted, tinted copy.
        verts.Add(vt);

        Vector3 v = vt.position;
        v.x = x + v.x;
        v.y = y + v.y;
        vt.position = v;
        var newColor = color;
        if (useGraphicAlpha)
        {
          // Shadow alpha scales with the vertex alpha: 128 stays 128 against a vertex alpha of 255
          // and becomes 0 against 0.
          newColor.a = (byte)((newColor.a * verts[i].color.a) / 255);
        }
        vt.color = newColor;
        verts[i] = vt;
      }
    }
  }
}
