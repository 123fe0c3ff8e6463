/*
 * Slides the drawer panel sideways between an open and a closed anchored position over 0.2
 * seconds. It runs one coroutine at a time and tracks progress with a four-value state. Open and
 * Close ignore calls that repeat the current or in-progress direction. Reversing during a slide
 * mirrors the elapsed time, so the panel turns back from where it is. An optional modal
 * background, set through SetModal, is hidden when a slide starts and shown only after an open
 * slide finishes.
 */
namespace Jalsato.Service.Noraneco {
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class HomeDrawerWidget : Jalsato.Service.Common.Widget {
    public Jalsato.Service.Common.UIImage deckBackground;
    public CommonButtonWidget toWepUpgradeButton;
    public CommonButtonWidget toCharUpgradeButton;
    public CommonButtonWidget toDeckEditButton;
    public Jalsato.Service.Common.UIImage drawerDecoBottom;
    public Jalsato.Service.Common.UIImage drawerTitle;
    public Jalsato.Service.Common.UIText drawerTitleValue;
    public Jalsato.Service.Common.UIImage drawerDecoLeft;
    private const float SIDE_INVERVAL = 0.2f;
    /// <summary>
    /// Anchored positions for the open and closed ends; each slide moves linearly between them.
    /// </summary>
    private Vector2 OPEN_POS = new Vector2(640f, 0f);
    private Vector2 CLOSE_POS = new Vector2(1300f, 0f);
    private enum State
    {
        Close = 0,
        Closing = 1,
        Open = 2,
        Openning = 3
    }

    private HomeDrawerWidget.State state = HomeDrawerWidget.State.Close;
    private RectTransform rectTransform;
    /// <summary>
    /// Elapsed slide time in seconds, counting from 0 to 0.2. It is reset to 0 when a slide
    /// finishes and mirrored when a slide reverses.
    /// </summary>
    private float time = 0.0f;
    private Jalsato.Service.Common.UIModalBG modalBg;
    /// <summary>
    /// Handle of the running slide, so a new Open or Close can stop it before starting another.
    /// </summary>
    private Coroutine slideCoroutine;

    private void Awake() {
        this.rectTransform = base.GetComponent<RectTransform>();
        // Makes the deck background a raycast target so it receives pointer hits.
        this.deckBackground.raycastTarget = true;
    }

    public void SetModal(Jalsato.Service.Common.UIModalBG bg) {
        this.modalBg = bg;
    }

    public void Open() {
        if (this.state == HomeDrawerWidget.State.Open) {
        }
        else if (this.state != HomeDrawerWidget.State.Openning) {
            if (this.state == HomeDrawerWidget.State.Closing) {
                // Example: if Closing has run for 0.05 s, time becomes 0.15. The opening formula
                // at 0.15 gives the same point, three quarters of the way to OPEN_POS, so the
                // panel does not jump.
                this.time = 0.2f - this.time;
            }
            if (this.slideCoroutine != null) {
                base.StopCoroutine(this.slideCoroutine);
            }
            this.slideCoroutine = base.StartCoroutine(this.CoroutineOpen());
            // The modal background is hidden at the start of every slide; only a finished open
            // shows it again.
            this.ShowModalBg(false);
        }
    }

    public void Close() {
        if (this.state == HomeDrawerWidget.State.Close) {
        }
        else if (this.state != HomeDrawerWidget.State.Closing) {
            if (this.state == HomeDrawerWidget.State.Openning) {
                this.time = 0.2f - this.time;
            }
            if (this.slideCoroutine != null) {
                base.StopCoroutine(this.slideCoroutine);
            }
            this.slideCoroutine = base.StartCoroutine(this.CoroutineClose());
            this.ShowModalBg(false);
        }
    }

    private IEnumerator CoroutineOpen() {
        this.state = HomeDrawerWidget.State.Openning;
        while (this.time < 0.2f) {
            // Linear blend: at time 0 this is CLOSE_POS, at 0.1 the midpoint, and it nears
            // OPEN_POS as time approaches 0.2.
            this.rectTransform.anchoredPosition = ((0.2f - this.time) * this.CLOSE_POS + this.time * this.OPEN_POS) / 0.2f;
            this.time += Time.deltaTime;
            yield return null;
        }
        // The loop exits without drawing its last step, so the exact end position is set here.
        this.rectTransform.anchoredPosition = this.OPEN_POS;
        // Resetting time lets the next slide start from zero unless it reverses.
        this.time = 0.0f;
        this.state = HomeDrawerWidget.State.Open;
        if (this.modalBg != null) {
            this.modalBg.gameObject.SetActive(true);
        }
    }

    private IEnumerator CoroutineClose() {
        this.state = HomeDrawerWidget.State.Closing;
        while (this.time < 0.2f) {
            this.rectTransform.anchoredPosition = ((0.2f - this.time) * this.OPEN_POS + this.time * this.CLOSE_POS) / 0.2f;
            this.time += Time.deltaTime;
            yield return null;
        }
        this.rectTransform.anchoredPosition = this.CLOSE_POS;
        this.time = 0.0f;
        this.state = HomeDrawerWidget.State.Close;
        this.ShowModalBg(false);
    }

    private void ShowModalBg(bool flag) {
        if (this.modalBg != null) {
            this.modalBg.gameObject.SetActive(flag);
        }
    }
}
}
