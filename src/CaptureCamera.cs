/*
 * Renders a camera into an offscreen RenderTexture sized CaptureWidth×CaptureHeight. After a
 * render it writes the image as ss.png in persistent data and deactivates its own GameObject, so
 * each activation captures once. SetTarget should be called first to aim it.
 */
using UnityEngine;

public class CaptureCamera : MonoBehaviour
{
	public int CaptureWidth;
	public int CaptureHeight;

	RenderTexture texTarget;
	// Use this for initialization
	void Start ()
	{
		texTarget = new RenderTexture (CaptureWidth, CaptureHeight, 24);
		this.GetComponent<Camera>().targetTexture = texTarget;
	}

	// Update is called once per frame
	void Update ()
	{
	}
	
	void OnPostRender()
	{
		Texture2D texture = new Texture2D(CaptureWidth, CaptureHeight);
		texture.ReadPixels(new Rect(0, 0, CaptureWidth, CaptureHeight), 0, 0);
		texture.Apply();
		byte[] bytes = texture.EncodeToPNG();
		System.IO.FileStream fs = System.IO.File.Open(Application.persistentDataPath + "/ss.png", System.IO.FileMode.Create);
		System.IO.BinaryWriter w = new System.IO.BinaryWriter(fs);
		w.Write(bytes);
		w.Close();
		Destroy(texture);
		this.gameObject.SetActive (false);
	}

	public void SetTarget(GameObject obj)
	{
		float topPos = obj.transform.position.y;
		// Clamping the height to the orthographic size keeps the bottom of the view at or above
		// y=0.
		if (topPos < this.GetComponent<Camera>().orthographicSize)
			topPos = this.GetComponent<Camera>().orthographicSize;
		this.transform.position = new Vector3 (obj.transform.position.x, topPos, -10.0f);
	}
}
