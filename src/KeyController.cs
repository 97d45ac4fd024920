using UnityEngine;

/// <summary>
/// Persistent singleton: the key bindings, whether slide is held, whether a controller is in use,
/// and the cursor that highlights the control the controller has selected.
/// </summary>
public class KeyController : MonoBehaviour
{
    public static KeyController instance;

    public Transform controllerCursor;

    public KeyCode jump = KeyCode.Space;
    public KeyCode slide = KeyCode.LeftShift;
    public KeyCode slideTwo = KeyCode.LeftControl;
    public KeyCode shoot = KeyCode.Mouse0;
    public KeyCode lockOn = KeyCode.Mouse1;
    public KeyCode restartSong = KeyCode.R;

    /// <summary>
    /// Either slide key or the controller's slide button is held.
    /// </summary>
    public bool sliding
    {
        get { return Input.GetKey(slide) || Input.GetKey(slideTwo) || Input.GetButton("ControllerSlide"); }
    }

    /// <summary>
    /// A joystick is connected.
    /// </summary>
    public bool useController
    {
        get
        {
            foreach (string joystick in Input.GetJoystickNames())
            {
                if (joystick != string.Empty)
                {
                    return true;
                }
            }
            return false;
        }
    }

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        // The highlight is only shown while a controller is in use. MenuControllerInput shows it
        // again on the selected control.
        if (!useController && controllerCursor.gameObject.activeSelf)
        {
            controllerCursor.gameObject.SetActive(false);
        }
    }
}
