/*
 * Drives an orthographic camera through menu, normal-play, game-over and restart modes. On its
 * first call, Reset parks the camera high at twice the default height in menu mode, where Update
 * does nothing. Later calls hand off to Restart, which starts a 15-frame descent back to the
 * default height. During play, Update moves the camera toward a target height supplied through
 * SetTargetPos. SetGameOverMode switches it to zooming by that target, and setting ReqSS makes
 * OnPostRender save the rendered frame as a PNG.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
	enum CameraModes
	{
		MODE_MENU,
		MODE_NORMAL,
		MODE_GAMEOVER,
		MODE_RESTART,
	}
	private Vector3 TargetPos;
	private CameraModes CameraMode;
	private int ModeTimer;
	private float RestartY;
	private float RestartSize;
	private float ScreenWidth;
	private float StartY;
	public float MinSize;
	private bool WideMode;
	public bool ReqSS;
	private bool first;
	
	void Start ()
	{
		first = true;
		ReqSS = false;
		TargetPos = this.transform.position;
		this.CameraMode = CameraModes.MODE_NORMAL;
		this.ModeTimer = 0;
		ScreenWidth = 640;
		WideMode = false;
		Reset ();
	}
	
	void Update ()
	{
		if (CameraMode == CameraModes.MODE_MENU)
			return;

		if (CameraMode == CameraModes.MODE_RESTART) {
			ModeTimer--;
			// Squared countdown fraction: ModeTimer goes 15→14 on the first frame, so p≈0.87. At
			// 0, p=0 and the height lands exactly on DefaultCamHeight.
			float p = Mathf.Pow(ModeTimer / 15.0f, 2.0f);
			float cameraHeight = GameData.DefaultCamHeight * (1.0f - p) + RestartY * p;
			float scale = (float) Screen.height / Screen.width;
			float newSize;
			// For screens taller than 16:9 the size grows to keep the 16:9 width. For example,
			// 1080×2340 gives scale≈2.17, so size is about 1.22× the height.
			if (scale > 1.7777778f)
				newSize = cameraHeight * (scale * 9.0f / 16.0f);
			else
				newSize = cameraHeight;
			this.GetComponent<Camera>().orthographicSize = newSize;
			this.transform.position = new Vector3 (0.0f, cameraHeight, -10.0f);
			TargetPos = this.transform.position;
			if (ModeTimer == 0) {
				StartY = GameData.DefaultCamHeight;
				this.transform.position = new Vector3 (0.0f, StartY, -10);
				TargetPos = this.transform.position;
				CameraMode = CameraModes.MODE_NORMAL;
			}
		}
		else {
			Vector3 nextPos;
			// Moves 15% of the remaining distance each frame, an exponential ease toward
			// TargetPos.
			nextPos.x = this.transform.position.x * 0.85f + TargetPos.x * 0.15f;
			nextPos.y = this.transform.position.y * 0.85f + TargetPos.y * 0.15f;
			nextPos.z = -10;
			this.transform.position = nextPos;

			if (CameraMode == CameraModes.MODE_GAMEOVER) {
				// Eases the size 20% per frame toward the target height, never below MinSize.
				float size = this.GetComponent<Camera>().orthographicSize * 0.8f + TargetPos.y * 0.2f;
				if (size < MinSize)
					size = MinSize;
				this.GetComponent<Camera>().orthographicSize = size;
			}
			else {
				if (!WideMode) {
					Camera c = this.GetComponent<Camera>();
					float scale = (float) Screen.height / Screen.width;
					if (scale > 1.7777778f)
						c.orthographicSize = GameData.DefaultCamHeight * (scale * 9.0f / 16.0f);
					else
						c.orthographicSize = GameData.DefaultCamHeight;
					// MinSize records the aspect-corrected default size, which wide mode and
					// game-over use as their reference.
					MinSize = c.orthographicSize;
					// Once the camera passes y=20 it stays in wide mode until Restart or
					// first-time Reset clears the flag.
					if (nextPos.y > 20.0f)
						WideMode = true;
				}
				else
					this.GetComponent<Camera>().orthographicSize = this.GetComponent<Camera>().orthographicSize * 0.9f + MinSize * 1.5f * 0.1f;
			}
		}
	}
	
	void OnPostRender()
	{
		if (ReqSS) {
			Texture2D texture = new Texture2D(Screen.width, Screen.height);
			texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
			texture.Apply();
			byte[] bytes = texture.EncodeToPNG();
			System.IO.FileStream fs = System.IO.File.Open(Application.persistentDataPath + "/ss.png", System.IO.FileMode.Create);
			System.IO.BinaryWriter w = new System.IO.BinaryWriter(fs);
			w.Write(bytes);
			w.Close();
			Destroy(texture);
			// Cleared after one save, so each request writes a single frame.
			ReqSS = false;
		}
	}
	
	public void Reset()
	{
		if (first) {
			StartY = GameData.DefaultCamHeight * 2;
			this.transform.position = new Vector3 (0.0f, StartY, -10);
			float scale = (float) Screen.height / Screen.width;
			float newSize;
			if (scale > 1.7777778f)
				newSize = StartY * (scale * 9.0f / 16.0f);
			else
				newSize = StartY;
			this.GetComponent<Camera>().orthographicSize = newSize;
			TargetPos = this.transform.position;
			CameraMode = CameraModes.MODE_MENU;
			WideMode = false;
			ReqSS = false;
			first = false;
		}
		else
			Restart ();
	}
	
	public void Restart()
	{
		CameraMode = CameraModes.MODE_RESTART;
		ModeTimer = 15;
		WideMode = false;
		ReqSS = false;
		RestartY = this.transform.position.y;
		RestartSize = this.GetComponent<Camera>().orthographicSize;
	}
	
	public void SetTargetPos(float y)
	{
		TargetPos.y = y;
	}
	
	public void SetGameOverMode()
	{
		CameraMode = CameraModes.MODE_GAMEOVER;
		// Halves the target height but not below StartY, so the camera drops toward the base.
		TargetPos.y *= 0.5f;
		if (TargetPos.y < StartY)
			TargetPos.y = StartY;
	}
	
	public float GetBottomHeight()
	{
		// Centre minus orthographic size gives the world y of the lowest visible row.
		return this.transform.position.y - this.GetComponent<Camera>().orthographicSize;
	}
}
