/*
 * Fills the scene with copies of ten background objects at start, extending five of them leftward
 * and five rightward. Each of the 13 passes clones every object once and shifts the clone along x
 * by a growing multiple of 10.24 units, giving 130 clones in all.
 */
using UnityEngine;

public class BackgroundCtrl2 : MonoBehaviour
{
    private const int NumRepeat = 13;
    public GameObject spr_sl01;
    public GameObject spr_sl02;
    public GameObject spr_sl03;
    public GameObject spr_sl04;
    public GameObject spr_sl05;
    public GameObject spr_sr01;
    public GameObject spr_sr02;
    public GameObject spr_sr03;
    public GameObject spr_sr04;
    public GameObject spr_sr05;


    // Start is called before the first frame update
    void Start()
    {
        // Pass i shifts clones by 10.24 × (i + 1): 10.24 on the first pass and 133.12 on the last,
        // negative for the sl objects and positive for the sr ones.
        for (int i = 0; i < NumRepeat; i++)
        {
            GameObject spr = Instantiate(spr_sl01);
            spr.transform.Translate(-10.24f * (i + 1), 0, 0);
            spr = Instantiate(spr_sl02);
            spr.transform.Translate(-10.24f * (i + 1), 0, 0);
            spr = Instantiate(spr_sl03);
            spr.transform.Translate(-10.24f * (i + 1), 0, 0);
            spr = Instantiate(spr_sl04);
            spr.transform.Translate(-10.24f * (i + 1), 0, 0);
            spr = Instantiate(spr_sl05);
            spr.transform.Translate(-10.24f * (i + 1), 0, 0);
            spr = Instantiate(spr_sr01);
            spr.transform.Translate(10.24f * (i + 1), 0, 0);
            spr = Instantiate(spr_sr02);
            spr.transform.Translate(10.24f * (i + 1), 0, 0);
            spr = Instantiate(spr_sr03);
            spr.transform.Translate(10.24f * (i + 1), 0, 0);
            spr = Instantiate(spr_sr04);
            spr.transform.Translate(10.24f * (i + 1), 0, 0);
            spr = Instantiate(spr_sr05);
            spr.transform.Translate(10.24f * (i + 1), 0, 0);
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
}
