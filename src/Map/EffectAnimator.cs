/*
 * Controls all the Animators and Renderers under its object on behalf of an Effect. Play and Stop
 * drive the "play" bool, Show and Hide switch the renderers and the EffectMeshFilter helpers, and
 * Init adds those helpers for meshes that have alpha variants. Speed is tracked in
 * animationSpeedRatio as a multiplier over each animator's base speed. ChangeSpeed applies the
 * change between the old and new ratios, ResetSpeed divides the ratio out, and Pause stores the
 * base speed so Resume can reapply the current ratio. Destroy releases the mesh helpers and the
 * renderers' material instances.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
    /// <summary>
    /// エフェクトアニメーション操作クラス
    /// <remarks>
    /// このスクリプトがアタッチされたオブジェクトをアニメーションさせる
    /// このスクリプト内に、Animatorコンポーネントを持つサブオブジェクトも内包されている前提の操作を行う
    /// </remarks>
    /// </summary>
    public class EffectAnimator : MonoBehaviour
    {
        public const string PLAYING_TRIGGER_NAME = "play";

        /// <summary>
        /// 演出再生中かどうかを示すトリガーのハッシュID
        /// </summary>
        private int playHashId;

        /// <summary>
        /// 所持アニメーターリスト
        /// </summary>
        private Animator[] anime;

        /// <summary>
        /// 所持レンダーラーリスト
        /// </summary>
        private Renderer[] renderers;

        /// <summary>
        /// ポーズ中か
        /// </summary>
        private bool isPause = false;

        /// <summary>
        /// ポーズする前のアニメーション速度
        /// </summary>
        private float prevAnimationSpeed;

        /// <summary>
        /// アニメーション速度は変更されているか
        /// <remarks>既定値から変更されていた場合はtrue</remarks>
        /// </summary>
        private bool isChangeAnimationSpeed = false;
        /// <summary>
        /// アニメーション速度割合
        /// <remarks>
        /// isChangeAnimationSpeedがtrueの場合
        /// 使用する場所　・・・　Pause, ChangeSpeed, ResetSpeed
        /// 戻し方　　　・・・　速度を設定し、isPauseがtrueの場合は、データを更新する
        /// isPauseがfalseの場合はAnimatorに速度を入力し、データを1に戻す
        /// </remarks>
        /// </summary>
        private float animationSpeedRatio = 1;

        /// <summary>
        /// EffectMeshFilter helpers added by Init; stays null when Init is never called.
        /// </summary>
        private List<EffectMeshFilter> effectMeshFilters;

        /// <summary>
        /// 破棄済み
        /// </summary>
        private bool isDestroied = false;

        /// <summary>
        /// 破棄
        /// </summary>
        public void Destroy()
        {
            // A second call, including the one from OnDestroy after an explicit Destroy, returns
            // at once.
            if (isDestroied == true)
            {
                return;
            }
            isDestroied = true;

            if (effectMeshFilters != null)
            {
                foreach (EffectMeshFilter emf in effectMeshFilters)
                {
                    if (emf != null)
                    {
                        emf.Destroy();
                    }
                }
                effectMeshFilters = null;
            }

            if (renderers != null)
            {
                for (int i = renderers.Length - 1; i >= 0; --i)
                {
                    if (renderers[i] != null)
                    {
                        // ここでマテリアルを破棄しても、唐突に透明になるとかは無い
                        // MeshFilterを交換するときに使っているマテリアルも破棄する（Shaderは破棄しない）
                        // ここで破棄しないとSceneがLoadされるだけでエフェクトメモリが上がっていく
                        UnityEngine.Object.Destroy(renderers[i].material);
                    }
                }
                renderers = null;
            }
        }

        /// <summary>
        /// 破棄
        /// </summary>
        public void OnDestroy()
        {
            Destroy();
        }

        /// <summary>
        /// アニメーションを初期化
        /// </summary>
        protected void Awake()
        {
            // Awake caches the animators and renderers once, including any on this object itself;
            // components added later are not picked up.
            playHashId = Animator.StringToHash(PLAYING_TRIGGER_NAME);
            // アニメーター取得し、一時保持
            anime = GetComponentsInChildren<Animator >();
            // 全レンダラーを取得
            renderers = GetComponentsInChildren<Renderer>();

            // アニメーション速度を管理
            animationSpeedRatio = 1.0f;
            isChangeAnimationSpeed = false;

            isPause = false;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init(Dictionary<string, Dictionary<float, Mesh>> meshList, int meshAlphaGradation)
        {
            // Only MeshFilters whose GameObject name is a key of meshList get a helper; the inner
            // dictionary maps an alpha value to the mesh to show for it.
            MeshFilter[] eachFilters = GetComponentsInChildren<MeshFilter>();
            if (eachFilters != null)
            {
                effectMeshFilters = new List<EffectMeshFilter>();
                for (int i = 0; i < eachFilters.Length; i++)
                {
                    Dictionary<float, Mesh> eachMeshList;
                    if ((eachFilters[i].gameObject != null) && (meshList.TryGetValue(eachFilters[i].gameObject.name,
                        out eachMeshList) == true))
                    {
                        EffectMeshFilter emf = eachFilters[i].gameObject.AddComponent<EffectMeshFilter>();
                        emf.Init(eachMeshList, meshAlphaGradation);
                        effectMeshFilters.Add(emf);
                    }
                }
            }
        }

        /// <summary>
        /// 表示
        /// </summary>
        public void Show()
        {
            // スキンメッシュルモデルを表示
            if (renderers != null)
            {
                for (int i = 0; i < renderers.Length; i++)
                {
                    if (renderers[i] != null)
                    {
                        renderers[i].enabled = true;
                    }
                }
            }

            // 透過表示を再開
            if (effectMeshFilters != null)
            {
                foreach (EffectMeshFilter emf in effectMeshFilters)
                {
                    emf.Show();
                }
            }
        }

        /// <summary>
        /// 非表示
        /// </summary>
        public void Hide()
        {
            // スキンメッシュルモデルを非表示
            if (renderers != null)
            {
                for (int i = 0; i < renderers.Length; i++)
                {
                    if (renderers[i] != null)
                    {
                        renderers[i].enabled = false;
                    }
                }
            }

            // 透過表示を停止
            if (effectMeshFilters != null)
            {
                foreach (EffectMeshFilter emf in effectMeshFilters)
                {
                    emf.Hide();
                }
            }
        }

        /// <summary>
        /// アニメーション再生
        /// <remarks>再生位置は毎回先頭から再生</remarks>
        /// </summary>
        public void Play()
        {
            if (anime != null)
            {
                for (int i = anime.Length - 1; 0 <= i; --i)
                {
                    // Animators that are not initialised are skipped, here and in every other
                    // loop. AlwaysAnimate keeps them updating even when off screen.
                    if (anime[i].isInitialized == true)
                    {
                        // アニメーションの初期化をして、最初からアニメーション再生開始
                        anime[i].cullingMode = AnimatorCullingMode.AlwaysAnimate;
                        anime[i].SetBool(playHashId, true);
                    }
                }
            }
        }

        /// <summary>
        /// アニメーション停止
        /// </summary>
        public void Stop()
        {
            if (anime != null)
            {
                for (int i = anime.Length - 1; 0 <= i; --i)
                {
                    if (anime[i].isInitialized == true)
                    {
                        anime[i].SetBool(playHashId, false);
                        // Animatorの再生速度が0でSetBoolがfalseあるならもう再生されないので
                        // 行われないかもしれないですね。
                        // とりあえずAlwaysAnimateは解除しておく。
                        anime[i].cullingMode = AnimatorCullingMode.CullUpdateTransforms;
                    }
                }
            }
        }

        /// <summary>
        /// ポーズ
        /// <remarks>現在、アニメーションは全て停止、再描画もしない状態としている</remarks>
        /// <calledby>Effect.ChildEffectPause()</calledby>
        /// </summary>
        public void Pause()
        {
            if (isPause == true)
            {
                return;
            }

            if (anime != null)
            {
                for (int i = anime.Length - 1; 0 <= i; --i)
                {
                    // A non-positive ratio is forced to 1 before the division below, so storing
                    // the base speed never divides by zero.
                    if (animationSpeedRatio <= 0)
                    {
                        //反射対応として、0を指定していても、1が入っている処理に応じて、
                        //記録されるべき速度が移動された数値になっていたのを、
                        //もう一度引くことで正しい数値に戻す
                        //1^n　＝＝1なので問題なし
                        animationSpeedRatio = 1;
                    }
                    if (anime[i].isInitialized == true)
                    {
                        // Stores the speed with the multiplier taken out: speed 2 at ratio 2
                        // stores 1.
                        prevAnimationSpeed = anime[i].speed / animationSpeedRatio;
                        anime[i].speed = 0;
                    }
                }
            }
            isPause = true;
        }

        /// <summary>
        /// ポーズ解除
        /// <remarks>再開</remarks>
        /// <calledby>Effect.ChildEffectResume()</calledby>
        /// </summary>
        public void Resume()
        {
            if (isPause == false)
            {
                return;
            }

            if (anime != null)
            {
                for (int i = anime.Length - 1; 0 <= i; --i)
                {
                    if (anime[i].isInitialized == true)
                    {
                        // Reapplies the current ratio to the stored base speed; a ChangeSpeed(3)
                        // made while paused therefore resumes a stored 1 at speed 3.
                        anime[i].speed = prevAnimationSpeed * animationSpeedRatio;
                    }
                }
            }
            isPause = false;
        }

        /// <summary>
        /// 再生速度変更
        /// </summary>
        /// <param name="speed">アニメーション再生速度</param>
        /// <calledby>Effect.Play(), Effect.ChangeSpeed()</calledby>
        public void ChangeSpeed(float speed)
        {
            if (speed <= 0)
            {
                //マイナスをかけられるとやばいので、ゼロ以下なら処理しない。
                return;
            }
            // ratio is the factor to apply to the current speeds. After ChangeSpeed(2) the speed
            // is 2 and the ratio 2; a following ChangeSpeed(0.5) multiplies by 0.25, giving 0.5.
            float ratio = speed;
            if (isChangeAnimationSpeed == true)
            {
                //現在のアニメーション速度は変更されているので
                if (speed == animationSpeedRatio)
                {                    //今のと同じなら意味ないので処理しない。
                    return;
                }
                else
                {
                    //最初から速度１倍で再生させていた場合等、１倍に戻したい場合は、もう一度除算して理想の数値になるようにする。
                    ratio /= animationSpeedRatio;
                }
            }
            isChangeAnimationSpeed = true;
            animationSpeedRatio = speed;

            // While paused, only the ratio is recorded; Resume applies it to the stored base
            // speed.
            if (isPause == true)
            {
                return;
            }

            if (anime != null)
            {
                for (int i = anime.Length - 1; 0 <= i; --i)
                {
                    if (anime[i].isInitialized == true)
                    {
                        anime[i].speed *= ratio;
                    }
                }
            }
        }

        /// <summary>
        /// 再生速度をデフォルトに変更
        /// </summary>
        /// <calledby>Effect.ResetSpeed()</calledby>
        public void ResetSpeed()
        {
            if (isChangeAnimationSpeed == false)
            {
                //既に通常速度のものをさらに速度１にしようとしたときはそのまま帰る
                return;
            }

            isChangeAnimationSpeed = false;

            // While paused, setting the ratio to 1 is enough, because Resume rebuilds the speed
            // from it.
            if (isPause == true)
            {
                animationSpeedRatio = 1;
                return;
            }

            // 戦闘途中でエフェクト速度を変え、戻さなかったことがある。
            // 詳細原因は不明だが、何回か処理してしまってる可能性？あり　修正
            if (anime != null)
            {
                if (animationSpeedRatio <= 0)
                {
                    //反射対応として、0を指定していても、1が入っている処理に応じて、
                    //記録されるべき速度が移動された数値になっていたのを、
                    //もう一度引くことで正しい数値に戻す
                    //1^n　＝＝1なので問題なし
                    animationSpeedRatio = 1;
                }
                for (int i = anime.Length - 1; 0 <= i; --i)
                {
                    if (anime[i].isInitialized == true)
                    {
                        // Dividing by the ratio undoes ChangeSpeed: speed 0.5 at ratio 0.5 goes
                        // back to 1.
                        anime[i].speed /= animationSpeedRatio;
                    }
                }
                animationSpeedRatio = 1f;
            }
        }

        /// <summary>
        /// フェードアウト演出
        /// </summary>
        public void FadeOut(float duration)
        {

        }

        /// <summary>
        /// 再構築
        /// </summary>
        public void Refresh()
        {
            // ResetSpeed runs before Resume, so a paused animator comes back at its base speed;
            // Resume runs last, so none is left at speed 0 after reuse.
            Stop();
            ResetSpeed();
            Resume();
        }
    }
}
