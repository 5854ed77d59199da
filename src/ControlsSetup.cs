/*
 * Links debug sliders to the local player's speed coefficient and the remote players' time
 * coefficient: OnEnable copies current values into the sliders and labels, and the two public
 * handlers write slider values back and refresh the labels with two decimals.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ControlsSetup : MonoBehaviour
{
    public Slider MoveSpeedPlayer;
    public Text MoveSpeedPlayerText;
    
    public Slider RemotePlayerDelaySize;
    public Text RemotePlayerDelaySizeText;

    private CurrentPlayer self;

    void OnEnable()
    {
        var remPlayers = FindObjectsOfType<RemotePlayer>();
        if (remPlayers.Length > 0)
        {
            // Only the first remote player found seeds the slider.
            var val = remPlayers.First().TimeCoef;
            RemotePlayerDelaySize.value = val;
            RemotePlayerDelaySizeText.text = val.ToString("f2");
        }
        self = FindObjectOfType<CurrentPlayer>();
        if (self != null)
        {
            MoveSpeedPlayer.value = self.SpeedCoef;
            MoveSpeedPlayerText.text =  self.SpeedCoef.ToString("f2");
        }
    }

    public void SetPlayerSpeed()
    {
        // Without a CurrentPlayer found by OnEnable only the text follows the slider.
        if (self != null)
            self.SpeedCoef = MoveSpeedPlayer.value;
        MoveSpeedPlayerText.text = MoveSpeedPlayer.value.ToString("f2");
    }
    
    public void SetPlayersDelay()
    {
        // Searched again at call time, so remote players spawned after OnEnable are included too.
        var remPlayers = FindObjectsOfType<RemotePlayer>();
        foreach (var player in remPlayers)
        {
            player.TimeCoef = RemotePlayerDelaySize.value;
        }
        RemotePlayerDelaySizeText.text = RemotePlayerDelaySize.value.ToString("f2");
    } 
}
