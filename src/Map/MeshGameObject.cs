/*
 * Places animated map objects in a 2.5D view. Each grid position (x, y, height z) is turned into a
 * local position. ReflectGridZ shifts x and y by height times Z_RATIO, GridPosition maps the
 * result to world units, and a height-based z offset moves the object toward the camera.
 * SetGridPosition, GridToWorldPosition and SetGridPositionForBlowing each run this same sequence
 * with different z adjustments. The other helpers move, scale or rotate the transform directly in
 * local space.
 */
using UnityEngine;

using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco.Map
{
// TileMap(Unityのインスペクター or エディタで表示される座標)と
// World(3Dフィールドの座標)は同じところを指しません。
// TileMapから見たWorldは、Unity上では[-45度から始まる等角投影法]で表現されています。
// [-45度から始まる等角投影法]は、正射影です。そのため、瓦草原サンプルでの地面を投影したとき、
// 全てのブロックの形は等しくなりました。
// 逆に、透視投影だと座標の値に応じて画面表示上のブロック形状を縮尺して表現できます。
// (奥行き情報を考慮した描画ができる)
// メリットはあるものの3Dオブジェクトで表現しなければなりません。
// そのため2.5Dであるこのゲームでは透視投影を使用しないことになりました。
//
// 正射影にすると奥と手前関係なくブロックが描画されます。そのため、元々の絵では奥にあるブロックと
// 手前にあるブロックをZインデックスで調整する必要があります。
//
// MeshGameObjectは移動にZインデックスは必要としてないため、数値を増減する影響は及ぼしません。
// なので、開発者は移動のときは考慮しなくて構いません。
//
// ブロックの大きさはX,Y軸で0.4であり、ブロックの高さは2.5倍の1mに相当します。
// MeshGameObjectは、このワールド空間上で、ブロックを1単位として移動します。
public abstract class MeshGameObject : NoranecoFTAnimatingMesh {
    /// <summary>
    /// Grid units of diagonal shift per unit of height. It is used both in ReflectGridZ and in the
    /// camera offset, so changing it moves both.
    /// </summary>
    private const float Z_RATIO = 0.05f;

    protected MeshGameObject() {}

    // 実際の[TileMap座標]の計算
    // Z_RATIOが0になったら以前の地形と同じとなる
    // このメソッドの目的は、本来ではやらなくてもいいのですが、このプロジェクトでは重ねてコーディングされている
    // ようなつくりではないため、呼び出し時に本当のTileMap(インスペクターでみれる)座標を取得できるようにしています。
    // MeshGameObjectでSetGridPosition以外でXY座標での移動方法で座標を移動するときには必ず
    // このメソッドを通るように、実装してください。
    public static Vector3 ReflectGridZ(Vector3 gridPosition)
    {
        // Height becomes an equal shift on both axes, and the result's z is 0. For example, (2, 3,
        // 4) becomes (2.2, 3.2, 0).
        return new Vector3(gridPosition.x + gridPosition.z*Z_RATIO, gridPosition.y+gridPosition.z*Z_RATIO, 0.0f);
    }

    public static Vector3 GetGridCenterPosition(int objectSize, Vector3 current)
    {
        // Integer division: size 3 gives 1 and size 4 gives 2. So (5, 5, 0) with size 3 becomes
        // (4, 4, 0).
        var grids = (objectSize / 2);
        var reflectedCurrent = ReflectGridZ(current);
        return new Vector3(reflectedCurrent.x - grids, reflectedCurrent.y - grids, 0.0f);
    }

    public override void Start() {
        base.Start();
    }

    public override void Restart() {
        base.Restart();
    }

    protected void SetGridPosition(Vector3 inputGridPosition)
    {
        // With 0.5, the constant term below is (0.5 − 1) × 0.16880563 ≈ −0.0844. This is the same
        // offset MoveToObjectOffsetPriority(0.5) applies.
        var downward = 0.5f;

        // インスペクターで表示する座標からワールド座標系へ変換
        var gridPosition = ReflectGridZ(inputGridPosition);
        // メインカメラから物体までの距離を考慮してオブジェクトを描画する。
        var position = GridPosition.GridCoordinateToPosition(gridPosition.x, gridPosition.y, 0, 0);
        position.z += (downward - 1f) * 0.16880563f - gridPosition.z; // [-45度から始まる等角投影法]により値を合わせます。
        // Uses the height before it was reflected. A greater height moves the object further along
        // −z.
        position.z -= CalculateZForMovingToCamera(inputGridPosition.z);

        SetWorldPosition(position);
    }

    /// <summary>
    /// Same mapping as SetGridPosition but without the downward constant. It returns the local
    /// position and does not move anything.
    /// </summary>
    public static Vector3 GridToWorldPosition(Vector3 inputGridPosition)
    {
        // インスペクターで表示する座標からワールド座標系へ変換
        var gridPosition = ReflectGridZ(inputGridPosition);
        // メインカメラから物体までの距離を考慮してオブジェクトを描画する。
        var position = GridPosition.GridCoordinateToPosition(gridPosition.x, gridPosition.y, 0, 0);
        position.z -= CalculateZForMovingToCamera(inputGridPosition.z);

        return position;
    }

    protected void SetGridPositionForBlowing(Vector3 inputGridPosition)
    {
        var downward = 0.75f;

        // Height is scaled by 30 before the reflection, so the XY shift is 30 × 0.05 = 1.5 per
        // height unit. For example, height 0.2 becomes 6 and shifts x and y by 0.3 each.
        inputGridPosition.z *= 30f;
        // インスペクターで表示する座標からワールド座標系へ変換
        var gridPosition = ReflectGridZ(inputGridPosition);
        gridPosition.z = inputGridPosition.z * downward;
        var position = GridPosition.GridCoordinateToPosition(gridPosition.x, gridPosition.y, 0, 0);
        position.z -= CalculateZForMovingToCamera(inputGridPosition.z);

        SetWorldPosition(position);
    }

    public static float CalculateZForMovingToCamera(float z)
    {
        // Takes the length of the world offset for a diagonal step of z × Z_RATIO on both axes, so
        // the result is never negative.
        return GridPosition.GridCoordinateToPosition(z * Z_RATIO, z * Z_RATIO, 0, 0).magnitude / 0.88294756f; // これの値がブロックの重なりの探索に関連があることはわかったのですが、実際に間違った値になるときとそうでないときがあります。そのため、downwardを0.75fにしたときの辻褄が合う値を導きました。
    }

    protected void SetWorldPosition(Vector3 position)
    {
        // Sets the position relative to the parent. GetWorldPosition reads the same localPosition.
        gameObject.transform.localPosition = position;
    }

    public Vector3 GetWorldPosition()
    {
        return gameObject.transform.localPosition;
    }

    protected void OffsetWorldPosition(float x, float y)
    {
        // Adds to x and y and keeps z, so the object's depth toward the camera is unchanged.
        gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x + x, gameObject.transform.localPosition.y + y, gameObject.transform.localPosition.z);
    }

    public void SetScale(float scale)
    {
        SetScale(scale, scale);
    }

    public void SetScale(float scaleX, float scaleY)
    {
        // Keeps the existing z scale.
        transform.localScale = new Vector3(scaleX, scaleY, transform.localScale.z);
    }

    protected void SetScaleY(float scaleY)
    {
        transform.localScale = new Vector3(transform.localScale.x, scaleY, transform.localScale.z);
    }

    protected void SetRotation(float angle)
    {
        // Rotates in the screen plane only; any x or y local rotation is replaced with 0.
        transform.localRotation = Quaternion.Euler(0.0f, 0.0f, angle);
    }

    protected void MoveToObjectOffsetGridPositionXY(float offsetX, float offsetY)
    {
        // Converts a grid offset with z 0 to world units and adds it to the local position. Height
        // and the camera offset are not recalculated.
        Vector3 offset = GridPosition.GridCoordinateToPosition(offsetX, offsetY, 0, 0);
        transform.localPosition += offset;
    }

    // 2012/2/3現在、[-45度から始まる等角投影法] のZ軸を180度逆転させて描画させていて、
    // Z軸の移動だけすごくややこしい状態になっています。
    // Z軸での移動は、以下に依存します。理解できない場合は必要ありません。
    // 当たり判定の親子構造、ブロック単位で移動させる投影法
    // そのため、3Dオブジェクトのスケールを4倍に拡大させて当たり判定の探索に影響を及ぼすようにしています。

    // ワールド座標を基準にして、XY軸で移動 (牙やプラズマ弾)
    protected void MoveToObjectOffsetWorldPositionXY(float offsetX, float offsetY)
    {
        // Translate defaults to Space.Self, so the move follows the object's own rotated axes.
        transform.Translate(offsetX, offsetY, 0.0f);
    }

    protected void MoveToObjectOffsetGridPositionX(float offset)
    {
        MoveToObjectOffsetGridPositionXY(offset, 0.0f);
    }

    protected void MoveToObjectOffsetGridPositionY(float offset)
    {
        MoveToObjectOffsetGridPositionXY(0.0f, offset);
    }

    /// <summary>
    /// Moves along the object's own z by (offset − 1) × 0.16880563. An offset of 1 does not move
    /// it; lower values give negative z, which the comment below says brings the object forward.
    /// </summary>
    protected void MoveToObjectOffsetPriority(float offset)
    {
        // 25度だけ軸を傾けている、牙をこれに適用させました。Zをマイナスにしたらオブジェクトが前に出てきます。
        transform.Translate(new Vector3(0.0f, 0.0f, (offset - 1f) * 0.16880563f));
    }
}
}
