/*
 * Shows the guild-battle countdown. UpdateTime checks BattleScene.statistics.Time on each call,
 * and each time the remaining time falls below the last announced value it plays a countdown sound
 * and shows the matching digit sprite through OnCountAnimation. Init must run first: it turns the
 * widget on or off by battle type and fills numSpriteList from the battle atlas. countNum is the
 * next digit to show and preCountTime the last announced time, so the first announcement comes at
 * 5. OnTimeUp plays the time-up sound and starts the time-up widget directly.
 */
using Jalsato.Service.Common;
using UnityEngine;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco
{
    public class BattleTimeCountAnnouncementWidget : Widget
    {
        public UIImage numImage;
        public UIImage numImageAdditive;
        public TimeUpTimeUPWidget timeUpWidget;
        public List<Sprite> numSpriteList;
        Animator animator;
        public const float TIME_UP_ANIMATION = 2.0f;
        private int countNum = 5;
        private int preCountTime = 6;

        private void Awake()
        {
            animator = GetComponent<Animator>();
        }

        // カウント開始アニメーション終了
        public void OnCountAnimation()
        {
            // Digits 5 down to 1 index numSpriteList and restart ShowStart from its first frame. A
            // call with countNum at 0 starts the time-up widget instead. Below zero nothing is
            // shown, though countNum still goes down.
            if (countNum > 0) // 5,4,3,2,1
            {
                this.setNumImage();
                this.animator.Play("ShowStart", 0, 0f);
            }
            else if (countNum == 0) // TimeUP!
            {
                this.timeUpWidget.OnEntryAnimation();
            }
            countNum--;
        }

        private void setNumImage()
        {
            this.numImage.sprite = numSpriteList[countNum];
            this.numImageAdditive.sprite = numSpriteList[countNum];
        }

        public void Init(BattleInfo info)
        {
            this.gameObject.SetActive(info.IsGuildBattle());
            this.timeUpWidget.gameObject.SetActive (info.IsGuildBattle ());
            if (!info.IsGuildBattle())
            {
                var canvasGroup = GetComponent<CanvasGroup>();
                if (canvasGroup != null)
                {
                    canvasGroup.blocksRaycasts = false;
                }

                canvasGroup = timeUpWidget.GetComponent<CanvasGroup>();
                if (canvasGroup != null)
                {
                    canvasGroup.blocksRaycasts = false;
                }
            }
            
            string atlasPath = UIUtility.GetUIImageAtlasAssetBundlePath("battle");
            numSpriteList = new List<Sprite>();
            // Requests hitNum0 to hitNum9 from the battle atlas. Each callback appends one sprite,
            // so the list's order is the order in which the callbacks run.
            for (int i = 0; i < 10; i++)
            {
                AssetLoader.GetSpriteOfAtlas(atlasPath, "battle", "hitNum" + i, (Sprite sp) => {
                    numSpriteList.Add(sp);
                });
            }
        }

        // タイマーを減らす
        public void UpdateTime()
        {
            if (!this.gameObject.activeSelf)
            {
                return;
            }

            // UpdateTimeは毎フレームに呼ばれるので、0になった時にもう１度、出さないためのもの
            if (BattleScene.statistics.Time <= 0) return;

            if (BattleScene.statistics.Time < preCountTime)
            {
                NoranecoSoundEngine.GetInstance().Play("se_battle_guild_count_down");
                // Example: if Time falls from 6 straight to 3, both values become 3, the digit 3
                // shows and countNum ends at 2. While Time stays at 3, nothing fires again.
                countNum = preCountTime = BattleScene.statistics.Time;
                OnCountAnimation ();
            }
        }

        public void OnTimeUp()
        {
            // バーサーカー時間切れで呼び出される
            NoranecoSoundEngine.GetInstance().Play("se_battle_guild_time_up");
            this.timeUpWidget.OnEntryAnimation();
        }
    }
}
