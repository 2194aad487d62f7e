using UnityEngine;

public class DeletePopup : MonoBehaviour
{
    private VideoData data;

	public void Show(VideoData video)
    {
        gameObject.SetActive(true);
        data = video;
    }

    public void Confirm()
    {
        gameObject.SetActive(false);
        // Confirm without a prior Show, or after Cancel cleared data, calls Delete on null.
        data.Delete();
    }

    public void Cancel()
    {
        gameObject.SetActive(false);
        data = null;
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
