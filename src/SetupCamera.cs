/*
 * Binds camera-tuning sliders and toggles to a BattleCam and to the shared static
 * BattleUI.isMoveRotation flag. Start copies the camera's current values into the controls and
 * their labels. Each Change method then writes its control's value back to the camera and rewrites
 * the matching label, so the label always shows what the camera holds.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetupCamera : MonoBehaviour
{
    public BattleCam battleCam;
    public Slider CameraDistance;
    public Text CameraDistanceText;
    public Slider CameraSpeed;
    public Text CameraSpeedText;
    public Toggle CameraZoom;
    public Slider OrthoSize;
    public Text OrthoSizeText;
    public Slider OrthoAdvancedSize;
    public Text OrthoAdvancedSizeText;
    public Slider ZoomSpeed;
    public Text ZoomSpeedText;
    public Toggle Direction;

    void Start()
    {
        // Labels use two decimals, so a distance of 12.5 reads "12.50".
        CameraDistance.value = battleCam.Distance;
        CameraDistanceText.text = battleCam.Distance.ToString("f2");
        CameraSpeed.value = battleCam.Speed;
        CameraSpeedText.text = battleCam.Speed.ToString("f2");
        CameraZoom.isOn = battleCam.MovementZoom;
        OrthoSize.value = battleCam.OrthoSize;
        OrthoSizeText.text = battleCam.OrthoSize.ToString("f2");
        OrthoAdvancedSize.value = battleCam.OrhtoAdvancedSize;
        OrthoAdvancedSizeText.text = battleCam.OrhtoAdvancedSize.ToString("f2");
        ZoomSpeed.value = battleCam.OrthoSpeed;
        ZoomSpeedText.text = battleCam.OrthoSpeed.ToString("f2");
        // The joystick direction lives on BattleUI rather than the camera, so it is shared by
        // everything reading that static flag.
        Direction.isOn = BattleUI.isMoveRotation;
    }

    /// <summary>
    /// Takes the value as an argument, while ChangeJoystickDirection reads it from the Direction
    /// toggle; both set the same static flag.
    /// </summary>
    public void SetMoveRotation(bool value)
    {
        BattleUI.isMoveRotation = value;
    }

    public void ChangeCameraDistance()
    {
        battleCam.Distance = CameraDistance.value;
        CameraDistanceText.text = battleCam.Distance.ToString("f2");
    }

    public void ChangeCameraSpeed()
    {
        battleCam.Speed = CameraSpeed.value;
        CameraSpeedText.text = battleCam.Speed.ToString("f2");
    }

    /// <summary>
    /// Toggles have no label, so only the camera value changes.
    /// </summary>
    public void ChangeMovementZoom()
    {
        battleCam.MovementZoom = CameraZoom.isOn;
    }

    public void ChangeOrthoSize()
    {
        battleCam.OrthoSize = OrthoSize.value;
        OrthoSizeText.text = battleCam.OrthoSize.ToString("f2");
    }

    /// <summary>
    /// The camera property is spelled OrhtoAdvancedSize and is used as it stands.
    /// </summary>
    public void ChangeAdvancedOrthoSize()
    {
        battleCam.OrhtoAdvancedSize = OrthoAdvancedSize.value;
        OrthoAdvancedSizeText.text = battleCam.OrhtoAdvancedSize.ToString("f2");
    }

    public void ChangeZoomSpeed()
    {
        battleCam.OrthoSpeed = ZoomSpeed.value;
        ZoomSpeedText.text = battleCam.OrthoSpeed.ToString("f2");
    }

    public void ChangeJoystickDirection()
    {
        BattleUI.isMoveRotation = Direction.isOn;
    }
}
