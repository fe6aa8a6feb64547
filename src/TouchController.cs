using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's on-screen driving controls for Common.controllerType: 0 tilt (Input.acceleration),
/// 1 left/right buttons, 2 steering wheel (drag sideways on the wheel image). The bus cruises at
/// speed 1 and steering sets slide. Forward is -z and the camera looks along it, so screen right is
/// -x: steering right gives a negative slide.
/// Also the police escort button: each escort bought in Convoy (Common.policeEscort) can be called
/// once a race, and after an escort the button waits escortCooldown seconds (policeTimerImage
/// fills up again).
/// Buttons: onLeftDown/onLeftUp, onRightDown/onRightUp, onWheelDown/onWheelUp (pointer down/up),
/// onPoliceEscortClick.
/// </summary>
public class TouchController : Controller
{
    public GameObject[] controllerRoots;    // the controls of each type, by Common.controllerType
    public RectTransform steeringWheel;
    public Button policeEscortButton;
    public Image policeTimerImage;

    public float tiltFactor = 2f;           // Input.acceleration.x of 0.5 is full steering
    public float wheelDragWidth = 150f;     // pixels of sideways drag for full steering
    public float maxWheelAngle = 90f;
    public float escortCooldown = 10f;

    private int controllerType;
    private bool isShown = true;
    private bool leftPressed, rightPressed, wheelPressed;
    private float wheelStartX;
    private float steer;                    // -1 full left .. 1 full right
    private int escortCount, usedEscorts;
    private float cooldownTimer;

    void Awake()
    {
        if (policeTimerImage == null)
        {
            // Police writes the escort's time left here; a controller added by code has no HUD.
            policeTimerImage = new GameObject("policeTimerImage").AddComponent<Image>();
        }
    }

    void Start()
    {
        escortCount = Common.policeEscort;
        setController();
    }

    /// <summary>
    /// Re-reads the controller type (SettingsMenu calls this after a choice). A player who never
    /// chose one ("controllerTypeSelected" is written by SettingsMenu) is asked once.
    /// </summary>
    public void setController()
    {
        if (!SecuredPlayerPrefs.HasKey("controllerTypeSelected"))
        {
            SettingsMenu.show();
        }
        controllerType = Common.controllerType;
        applyControls();
    }

    public override void show(bool _state)
    {
        isShown = _state;
        applyControls();
    }

    private void applyControls()
    {
        leftPressed = false;
        rightPressed = false;
        wheelPressed = false;
        steer = 0;
        slide = 0;
        speed = 1;

        if (controllerRoots != null)
        {
            for (int i = 0; i < controllerRoots.Length; i++)
            {
                controllerRoots[i].SetActive(isShown && i == controllerType);
            }
        }
        refreshEscortButton();
    }

    private void refreshEscortButton()
    {
        if (policeEscortButton != null)
        {
            policeEscortButton.gameObject.SetActive(isShown && escortCount > 0);
            policeEscortButton.interactable = usedEscorts < escortCount && cooldownTimer <= 0;
        }
    }

    void Update()
    {
        if (cooldownTimer > 0)
        {
            cooldownTimer -= Time.deltaTime;
            policeTimerImage.fillAmount = 1 - Mathf.Max(cooldownTimer, 0) / escortCooldown;
            if (cooldownTimer <= 0)
            {
                refreshEscortButton();
            }
        }

        if (!isShown)
        {
            return;
        }

        if (controllerType == 0)
        {
            steer = Mathf.Clamp(Input.acceleration.x * tiltFactor, -1, 1);
        }
        else if (controllerType == 1)
        {
            steer = (rightPressed ? 1 : 0) - (leftPressed ? 1 : 0);
        }
        else if (controllerType == 2)
        {
            steer = wheelPressed ? Mathf.Clamp((Input.mousePosition.x - wheelStartX) / wheelDragWidth, -1, 1) : 0;
            if (steeringWheel != null)
            {
                steeringWheel.localEulerAngles = new Vector3(0, 0, -steer * maxWheelAngle);
            }
        }

        speed = 1;
        slide = -steer;
    }

    //

    public void onLeftDown()
    {
        leftPressed = true;
    }

    public void onLeftUp()
    {
        leftPressed = false;
    }

    public void onRightDown()
    {
        rightPressed = true;
    }

    public void onRightUp()
    {
        rightPressed = false;
    }

    public void onWheelDown()
    {
        wheelPressed = true;
        wheelStartX = Input.mousePosition.x;
    }

    public void onWheelUp()
    {
        wheelPressed = false;
    }

    public void onPoliceEscortClick()
    {
        Bus _bus = GameManager.instance.busPlayer;
        if (usedEscorts >= escortCount || cooldownTimer > 0 || _bus.police != null || _bus.challangeMode || GameManager.instance.isFinishing)
        {
            return;
        }
        usedEscorts++;
        policeTimerImage.fillAmount = 1;
        _bus.preparePoliceEscort();
        refreshEscortButton();
    }

    /// <summary>
    /// Called by Bus when an escort ends (time up or a crash).
    /// </summary>
    public void startPoliceEscortCooldown()
    {
        cooldownTimer = escortCooldown;
        policeTimerImage.fillAmount = 0;
        refreshEscortButton();
    }
}
