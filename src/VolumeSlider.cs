/*
 * Binds a UI slider to one named AudioManager volume channel: moving it calls UpdateVolume, and
 * enabling it reloads the stored value unless no AudioManager exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class VolumeSlider : MonoBehaviour
{
    [SerializeField] private string volumeChanel;
    [SerializeField] private Slider volumeSlider;

    private void Awake()
    {
        // The lowest slider value is 0.001, so zero is never sent to UpdateVolume.
        volumeSlider.minValue = 0.001f;
        volumeSlider.onValueChanged.AddListener(HandleSliderValueChanged);
    }

    private void OnEnable()
    {
        if (AudioManager.Instance == null)
        {
            return;
        }

        volumeSlider.value = AudioManager.Instance.GetVolumeValue(volumeChanel);
    }

    private void HandleSliderValueChanged(float volume)
    {
        AudioManager.Instance.UpdateVolume(volumeChanel, volume);
    }
}
