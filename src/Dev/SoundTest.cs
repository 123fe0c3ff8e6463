/*
 * Developer test panel that replays the character awakening, character evolution and gacha
 * presentation views with fixed sample data, so they can be checked without real game progress.
 * Each button handler hides the panel through its CanvasGroup alpha, opens a view by name through
 * UIManager.AddView, and sets the alpha back when the view reports completion. The awakening and
 * evolution paths also switch from Camera.main to the view's own camera and hide the shared
 * temporary background. They undo both inside a fade-to-black callback before removing the view.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco.Dev
{
  public class SoundTest : MonoBehaviour
  {
    public Button charaAwakening;
    public Button gachaSingle;
    public Button gachaMulti;
    public Button weaponUpgrade;
    public Button weaponAwakening;
    public Button charaUpgrade;
    
    /// <summary>
    /// Taken from this same GameObject in Awake, and every handler uses it to hide and show the
    /// panel, so the object needs a CanvasGroup.
    /// </summary>
    CanvasGroup cg;
    
    public void Awake()
    {
      cg = GetComponent<CanvasGroup>();
      charaAwakening.onClick.AddListener(PlayCharAwaken);
      gachaSingle.onClick.AddListener(PlayGachaSingle);
      gachaMulti.onClick.AddListener(PlayGachaMulti);
      charaUpgrade.onClick.AddListener(PlayCharaEvo);
      // The sorting order is forced high so this panel draws above any canvas with a lower order.
      GetComponent<Canvas>().sortingOrder = 104;
    }
    
    void PlayCharAwaken()
    {
      cg.alpha = 0f;
      // The 'as' cast gives null if the named view is not a CharaAwakeningController, and the
      // lines below would then throw.
      CharaAwakeningController charaAwakening = UIManager.instance.AddView("charaAwakening", null) as CharaAwakeningController;
      
      SingletonMonoBehaviour<GameSceneManager>.Instance.GetTemporaryBackground().gameObject.SetActive(false);
      Camera.main.enabled = false;
      charaAwakening.mainCamera.enabled = true;
      
      CameraFade.FadeFromBlack(0.5f, 0.0f);
      
      // Sample data uses fixed master ids with every level and stat set to 1. The evolution test
      // builds the same pair.
      Weapon weapon = new Weapon();
      weapon.SetMasterWeaponId(10000110);
      weapon.SetLevel(1);
      weapon.SetSkillLevel(1);
        
      Character character = new Character();
      character.SetMasterObjectId(1000013);
      character.SetLevel(1);
      character.SetActiveSkillLevel(1);
      character.SetPassiveSkillLevel(1);
      character.SetHp(1);
      character.SetSpCharge(1);
      character.SetAttack(1);
      character.SetDefense(1);
      character.SetCritical(1);
      character.SetWeapon(weapon);
      // The completion callback fades to black first, so the background, the cameras and the view
      // removal change while the screen is dark. It then fades back in and shows the panel again.
      charaAwakening.Init(character, 1, () => 
      {
        CameraFade.FadeToBlack(0.5f, 0.0f, () => 
        {
          SingletonMonoBehaviour<GameSceneManager>.Instance.GetTemporaryBackground().gameObject.SetActive(true);
          Camera.main.enabled = true;
          charaAwakening.mainCamera.enabled = false;
      
          UIManager.instance.RemoveView(charaAwakening);
          // Clearing the captured local drops the closure's reference to the removed view.
          charaAwakening = null;
          CameraFade.FadeFromBlack(0.5f, 0f);
          cg.alpha = 1f;
        });
      });
    }
    
    void PlayCharaEvo()
    {
      cg.alpha = 0f;
      CharaEvolutionController charaEvol = UIManager.instance.AddView("charaEvolution", null) as CharaEvolutionController;
      
      Camera.main.enabled = false;
      charaEvol.mainCamera.enabled = true;
      
      CameraFade.FadeFromBlack(0.5f, 0.0f);
      
      Weapon weapon = new Weapon();
      weapon.SetMasterWeaponId(10000110);
      weapon.SetLevel(1);
      weapon.SetSkillLevel(1);
        
      Character character = new Character();
      character.SetMasterObjectId(1000013);
      character.SetLevel(1);
      character.SetActiveSkillLevel(1);
      character.SetPassiveSkillLevel(1);
      character.SetHp(1);
      character.SetSpCharge(1);
      character.SetAttack(1);
      character.SetDefense(1);
      character.SetCritical(1);
      character.SetWeapon(weapon);
      
      charaEvol.mainCamera.enabled = true;
      CameraFade.FadeFromBlack(0.5f, 0.0f);
      var background = SingletonMonoBehaviour<GameSceneManager>.Instance.GetTemporaryBackground();
      // The background's own active state is saved, so completion puts it back as it was instead
      // of forcing it on as the awakening test does.
      bool visibleBackgroud = background.gameObject.activeSelf;
      background.gameObject.SetActive(false);
      // The view object is activated explicitly before Init is called.
      charaEvol.gameObject.SetActive(true);
      
      charaEvol.Init(character, () => 
      {
        CameraFade.FadeToBlack(0.5f, 0.0f, () => 
        {
          SingletonMonoBehaviour<GameSceneManager>.Instance.GetTemporaryBackground().gameObject.SetActive(visibleBackgroud);
          Camera.main.enabled = true;
          charaEvol.mainCamera.enabled = false;
      
          UIManager.instance.RemoveView(charaEvol);
          charaEvol = null;
          CameraFade.FadeFromBlack(0.5f, 0f);
          cg.alpha = 1f;
        });
      });
    }
    
    void PlayGachaSingle()
    {
      cg.alpha = 0f;
      // A single result that reuses the same ids as the character tests. The multi test sends
      // eleven identical entries.
      List<Gacha.Result> values = new List<Gacha.Result> 
      {
        new Gacha.Result(1000013, 10000110, 1, true)
      };
      
      GachaExecutionController gachaCeremony = UIManager.instance.AddView("gachaExecution", null) as GachaExecutionController;
      gachaCeremony.gameObject.SetActive(true);
      // This is set before the ceremony starts, so the panel reappears once the view reports it is
      // done.
      gachaCeremony.onFinishGacha = () =>
      {
        cg.alpha = 1f;
      };
      // The callback here only fades in. Restoring the panel is left to onFinishGacha.
      gachaCeremony.OnFinishLotGacha(values, () =>
      {
        CameraFade.FadeFromBlack(0.25f, 0);
      });
    }
    
    void PlayGachaMulti()
    {
      cg.alpha = 0f;
      // Eleven identical results, so the multi-result presentation can be checked.
      List<Gacha.Result> values = new List<Gacha.Result> 
      {
        new Gacha.Result(1000013, 10000110, 1, true),
        new Gacha.Result(1000013, 10000110, 1, true),
        new Gacha.Result(1000013, 10000110, 1, true),
        new Gacha.Result(1000013, 10000110, 1, true),
        new Gacha.Result(1000013, 10000110, 1, true),
        new Gacha.Result(1000013, 10000110, 1, true),
        new Gacha.Result(1000013, 10000110, 1, true),
        new Gacha.Result(1000013, 10000110, 1, true),
        new Gacha.Result(1000013, 10000110, 1, true),
        new Gacha.Result(1000013, 10000110, 1, true),
        new Gacha.Result(1000013, 10000110, 1, true)
      };
      GachaExecutionController gachaCeremony = UIManager.instance.AddView("gachaExecution", null) as GachaExecutionController;
      gachaCeremony.gameObject.SetActive(true);
      gachaCeremony.onFinishGacha = () =>
      {
        cg.alpha = 1f;
      };
      gachaCeremony.OnFinishLotGacha(values, () =>
      {
        CameraFade.FadeFromBlack(0.25f, 0);
      });
      
    }
  }
}
