/*
 * Plays clips through the shared AudioManager effects source, either a pick from the inspector
 * list or a given clip. The third overload plays on a caller's AudioSource and ignores a null
 * source or clip.
 */
using Assets.Scripts.Utils;
using System.Collections.Generic;
using UnityEngine;

public class SFXPlayer : MonoBehaviour
{
    [SerializeField]
    private List<AudioClip> toPlay = new();

    public void PlaySFX()
    {
        StaticInstance<AudioManager>.Instance.PlayEffect(toPlay.GetRandomItem());
    }

    public void PlaySFX(AudioClip clip)
    {
        StaticInstance<AudioManager>.Instance.PlayEffect(clip);
    }

    public void PlaySFX(AudioSource source, AudioClip clip)
    {
        if (source == null || clip == null)
            return;

        source.PlayOneShot(clip);
    }
}
