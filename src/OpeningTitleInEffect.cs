/*
 * Toggles effect cameras and plays particles for the opening title. The clouds camera starts
 * hidden, the logo camera is turned on for both logo show and hide, and each On method is a
 * separate trigger.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
public class OpeningTitleInEffect : MonoBehaviour
{
public GameObject effectCameraLogo;
public GameObject effectCameraClowds;
public ParticleSystem logoShowParticle;
public ParticleSystem logoHideParticle;

public void Awake()
{
    effectCameraClowds.SetActive(false);
}

public void OnStartLogoShowEffect()
{
    effectCameraLogo.SetActive(true);
    logoShowParticle.Play();
}
public void OnStartLogoHideEffect()
{
    effectCameraLogo.SetActive(true);
    logoHideParticle.Play();
}

public void OnStartClowdsEffect()
{
    effectCameraClowds.SetActive(true);
}
}
}
