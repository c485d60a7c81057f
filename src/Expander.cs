/*
 * Keeps the play and screen-size buttons' sprites in step with playback and full-screen state. The
 * state arrives as strings ("play"/"stop", "full"/"nonfull") or as an int flag. Each setter
 * changes the sprite and the matching bool together, and unrecognised strings leave both
 * unchanged. Start hides the component's own GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class Expander : MonoBehaviour
{
    private Vector3 initPos;
    private GameObject slider;
    private RectTransform sliderRect;
    private float xExtra;

    private float moveSpeed = 500;

    public Button PlayBtn;
    public Sprite PlayImg;
    public Sprite PauseImg;
    public Button ShrinkBtn;
    public Sprite ShrinkImg;
    public Sprite MagnifyImg;
    public Button ExpandBtn;
    public Sprite ExpandImg;
    public Sprite BackImg;

    private bool isPlay;
    private bool isShrink;
    private bool isExpand;
    private bool isSliderRect;

    void Start()
    {
        gameObject.SetActive(false);
    }

    void Update()
    {

    }

    private void PlatformStart()
    {
    }

    private void PlatformStop()
    {
        // Stopping is handed to the FolkManager singleton; this class changes no sprite or flag
        // here.
        FolkManager.Instance.StopTask();
    }

    private void PlatformSetFullScreen(int bit)
    {
        // Any positive value counts as full screen; zero or a negative value selects the magnify
        // sprite.
        if (bit > 0)
        {
            ShrinkBtn.GetComponent<Image>().sprite = ShrinkImg;
            isShrink = true;
        }
        else
        {
            ShrinkBtn.GetComponent<Image>().sprite = MagnifyImg;
            isShrink = false;
        }
    }

    private bool isFullScreenOld;

    public void PlatformUpdatePlayState(string state)
    {
        if (state == "play")
        {
            PlayBtn.GetComponent<Image>().sprite = PauseImg;
            isPlay = true;
        }
        else if (state == "stop")
        {
            PlayBtn.GetComponent<Image>().sprite = PlayImg;
            isPlay = false;
        }
    }

    public void PlatformUpdateScreenState(string state)
    {
        if (state == "full")
        {
            ShrinkBtn.GetComponent<Image>().sprite = ShrinkImg;
            isShrink = true;
        }
        else if (state == "nonfull")
        {
            ShrinkBtn.GetComponent<Image>().sprite = MagnifyImg;
            isShrink = false;
        }
    }
}
