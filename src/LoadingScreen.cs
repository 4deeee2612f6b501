using UnityEngine;

/// <summary>
/// Wait Screen application
/// 
/// Used for displaying a loading screen to display while some other action is going on.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
    public GameObject loadingScreen;
    public Transform LoadingImage;

	void Update () 
	{
		// Polled every frame, so the screen follows the shared flag set by other scripts.
		if (Login.isBusy) {

			loadingScreen.gameObject.SetActive (true);
			// Scaling by frame time keeps the spin at 64 degrees per second at any frame rate.
			LoadingImage.transform.Rotate(Vector3.back * Time.deltaTime * 64f);

		} else {
			loadingScreen.gameObject.SetActive (false);
			LoadingImage.transform.Rotate(Vector3.back * Time.deltaTime * 0f);
			}
	}

	public void showloading(){
		Login.isBusy=true;
	}

}
