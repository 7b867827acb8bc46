/*
 * Swaps one complete set of background sprites at a time, loading each set from a resource folder
 * numbered 0 to 6 and cycling through them across calls. The public GameObject fields are scene
 * objects whose SpriteRenderers receive the sprites. The private Sprite fields keep the loaded
 * assets so they can be unloaded later. ChangeBG is the single entry point: it releases whatever
 * set is loaded, loads the set for the static counter, passes that counter to
 * ParentCtrl.StageCount and advances it. Start runs ChangeBG once, and OnDestroy releases the last
 * set.
 */
using UnityEngine;

public class BackgroundCtrl : MonoBehaviour
{
    /// <summary>
    /// Each of these objects must be assigned and carry a SpriteRenderer, because both loading and
    /// releasing call GetComponent&lt;SpriteRenderer&gt;() on every one without a check. The asset
    /// loaded for an object has the same name as its field, so bg_l01 receives the asset "bg_l01".
    /// </summary>
    public GameObject bg_l01;
    public GameObject bg_l02;
    public GameObject bg_l03;
    public GameObject bg_l04;
    public GameObject bg_l05;
    public GameObject bg_ll01;
    public GameObject bg_ll02;
    public GameObject bg_ll03;
    public GameObject bg_ll04;
    public GameObject bg_ll05;
    public GameObject bg_lll01;
    public GameObject bg_lll02;
    public GameObject bg_lll03;
    public GameObject bg_lll04;
    public GameObject bg_lll05;
    public GameObject bg_r01;
    public GameObject bg_r02;
    public GameObject bg_r03;
    public GameObject bg_r04;
    public GameObject bg_r05;
    public GameObject bg_rr01;
    public GameObject bg_rr02;
    public GameObject bg_rr03;
    public GameObject bg_rr04;
    public GameObject bg_rr05;
    public GameObject bg_rrr01;
    public GameObject bg_rrr02;
    public GameObject bg_rrr03;
    public GameObject bg_rrr04;
    public GameObject bg_rrr05;
    public GameObject bg_c01;
    public GameObject bg_c02;
    public GameObject bg_c03;
    public GameObject bg_c04;
    public GameObject bg_c05;
    public GameObject bg_c06;
    public GameObject bg_sl01;
    public GameObject bg_sl02;
    public GameObject bg_sl03;
    public GameObject bg_sl04;
    public GameObject bg_sl05;
    public GameObject bg_sl06;
    public GameObject bg_sr01;
    public GameObject bg_sr02;
    public GameObject bg_sr03;
    public GameObject bg_sr04;
    public GameObject bg_sr05;

    /// <summary>
    /// Holds one loaded asset for each renderer object, paired by name, so ReleaseBGImages can
    /// unload exactly what this component loaded; every field is null whenever no set is loaded.
    /// </summary>
    private Sprite spr_bg_l01;
    private Sprite spr_bg_l02;
    private Sprite spr_bg_l03;
    private Sprite spr_bg_l04;
    private Sprite spr_bg_l05;
    private Sprite spr_bg_ll01;
    private Sprite spr_bg_ll02;
    private Sprite spr_bg_ll03;
    private Sprite spr_bg_ll04;
    private Sprite spr_bg_ll05;
    private Sprite spr_bg_lll01;
    private Sprite spr_bg_lll02;
    private Sprite spr_bg_lll03;
    private Sprite spr_bg_lll04;
    private Sprite spr_bg_lll05;
    private Sprite spr_bg_r01;
    private Sprite spr_bg_r02;
    private Sprite spr_bg_r03;
    private Sprite spr_bg_r04;
    private Sprite spr_bg_r05;
    private Sprite spr_bg_rr01;
    private Sprite spr_bg_rr02;
    private Sprite spr_bg_rr03;
    private Sprite spr_bg_rr04;
    private Sprite spr_bg_rr05;
    private Sprite spr_bg_rrr01;
    private Sprite spr_bg_rrr02;
    private Sprite spr_bg_rrr03;
    private Sprite spr_bg_rrr04;
    private Sprite spr_bg_rrr05;
    private Sprite spr_bg_c01;
    private Sprite spr_bg_c02;
    private Sprite spr_bg_c03;
    private Sprite spr_bg_c04;
    private Sprite spr_bg_c05;
    private Sprite spr_bg_c06;
    private Sprite spr_bg_sl01;
    private Sprite spr_bg_sl02;
    private Sprite spr_bg_sl03;
    private Sprite spr_bg_sl04;
    private Sprite spr_bg_sl05;
    private Sprite spr_bg_sl06;
    private Sprite spr_bg_sr01;
    private Sprite spr_bg_sr02;
    private Sprite spr_bg_sr03;
    private Sprite spr_bg_sr04;
    private Sprite spr_bg_sr05;

    // Start is called before the first frame update
    private static int BGCount = 2; // static で初期化を消す
    /// <summary>
    /// Loads the initial set; this uses folder 02 only if no earlier instance has already advanced
    /// the counter.
    /// </summary>
    void Start()
    {
        ChangeBG();
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Unloads the last set loaded by ChangeBG, so its sprites and textures are not left loaded
    /// after this component is gone.
    /// </summary>
    void OnDestroy()
    {
        ReleaseBGImages();
    }

    /// <summary>
    /// With BGCount at 2, the old sprites are unloaded, folder Textures/BG/02/ is loaded,
    /// StageCount becomes 2 and BGCount becomes 3. From 6 the counter wraps to 0, so seven calls
    /// visit every folder once.
    /// </summary>
    public void ChangeBG()
    {
        // Release has to come first, because LoadBGImages overwrites the sprite fields and would
        // lose the references needed to unload the previous set. On the first call every field is
        // still null, so nothing is unloaded.
        ReleaseBGImages();
        LoadBGImages();
        // StageCount receives the index of the set just loaded, read before the increment; moving
        // this below the next line would report the following folder instead.
        ParentCtrl.StageCount = BGCount;
        // Example: 6 + 1 = 7, and 7 % 7 = 0.
        BGCount = (BGCount + 1) % 7;   // ０から６までのBGの数を持っている
    }

    /// <summary>
    /// Loads one sprite from the folder chosen by the current BGCount, so it must run before
    /// ChangeBG advances the counter.
    /// </summary>
    private Sprite LoadSprite(string name)
    {
        // The format pads the index to two digits: BGCount 2 gives "Textures/BG/02/", so bg_l01 is
        // looked up as "Textures/BG/02/bg_l01".
        string Dir = string.Format("Textures/BG/{0:00}/", BGCount);
        Sprite sp = Resources.Load<Sprite>(Dir + name);
        // A missing asset is only logged. Null is returned and stored, so the matching renderer
        // ends up with no sprite and loading continues with the rest.
        if (sp == null)
            Debug.Log("Bg Texture Load Error " + name);
        return sp;
    }

    /// <summary>
    /// Loads all 47 sprites first and only then assigns them, each asset to the object of the same
    /// name.
    /// </summary>
    private void LoadBGImages()
    {
        spr_bg_l01 = LoadSprite("bg_l01");
        spr_bg_l02 = LoadSprite("bg_l02");
        spr_bg_l03 = LoadSprite("bg_l03");
        spr_bg_l04 = LoadSprite("bg_l04");
        spr_bg_l05 = LoadSprite("bg_l05");
        spr_bg_ll01 = LoadSprite("bg_ll01");
        spr_bg_ll02 = LoadSprite("bg_ll02");
        spr_bg_ll03 = LoadSprite("bg_ll03");
        spr_bg_ll04 = LoadSprite("bg_ll04");
        spr_bg_ll05 = LoadSprite("bg_ll05");
        spr_bg_lll01 = LoadSprite("bg_lll01");
        spr_bg_lll02 = LoadSprite("bg_lll02");
        spr_bg_lll03 = LoadSprite("bg_lll03");
        spr_bg_lll04 = LoadSprite("bg_lll04");
        spr_bg_lll05 = LoadSprite("bg_lll05");
        spr_bg_r01 = LoadSprite("bg_r01");
        spr_bg_r02 = LoadSprite("bg_r02");
        spr_bg_r03 = LoadSprite("bg_r03");
        spr_bg_r04 = LoadSprite("bg_r04");
        spr_bg_r05 = LoadSprite("bg_r05");
        spr_bg_rr01 = LoadSprite("bg_rr01");
        spr_bg_rr02 = LoadSprite("bg_rr02");
        spr_bg_rr03 = LoadSprite("bg_rr03");
        spr_bg_rr04 = LoadSprite("bg_rr04");
        spr_bg_rr05 = LoadSprite("bg_rr05");
        spr_bg_rrr01 = LoadSprite("bg_rrr01");
        spr_bg_rrr02 = LoadSprite("bg_rrr02");
        spr_bg_rrr03 = LoadSprite("bg_rrr03");
        spr_bg_rrr04 = LoadSprite("bg_rrr04");
        spr_bg_rrr05 = LoadSprite("bg_rrr05");
        spr_bg_c01 = LoadSprite("bg_c01");
        spr_bg_c02 = LoadSprite("bg_c02");
        spr_bg_c03 = LoadSprite("bg_c03");
        spr_bg_c04 = LoadSprite("bg_c04");
        spr_bg_c05 = LoadSprite("bg_c05");
        spr_bg_c06 = LoadSprite("bg_c06");
        spr_bg_sl01 = LoadSprite("bg_sl01");
        spr_bg_sl02 = LoadSprite("bg_sl02");
        spr_bg_sl03 = LoadSprite("bg_sl03");
        spr_bg_sl04 = LoadSprite("bg_sl04");
        spr_bg_sl05 = LoadSprite("bg_sl05");
        spr_bg_sl06 = LoadSprite("bg_sl06");
        spr_bg_sr01 = LoadSprite("bg_sr01");
        spr_bg_sr02 = LoadSprite("bg_sr02");
        spr_bg_sr03 = LoadSprite("bg_sr03");
        spr_bg_sr04 = LoadSprite("bg_sr04");
        spr_bg_sr05 = LoadSprite("bg_sr05");

        // These assignments replace the null sprites that ReleaseBGImages left on every renderer.
        bg_l01.GetComponent<SpriteRenderer>().sprite = spr_bg_l01;
        bg_l02.GetComponent<SpriteRenderer>().sprite = spr_bg_l02;
        bg_l03.GetComponent<SpriteRenderer>().sprite = spr_bg_l03;
        bg_l04.GetComponent<SpriteRenderer>().sprite = spr_bg_l04;
        bg_l05.GetComponent<SpriteRenderer>().sprite = spr_bg_l05;
        bg_ll01.GetComponent<SpriteRenderer>().sprite = spr_bg_ll01;
        bg_ll02.GetComponent<SpriteRenderer>().sprite = spr_bg_ll02;
        bg_ll03.GetComponent<SpriteRenderer>().sprite = spr_bg_ll03;
        bg_ll04.GetComponent<SpriteRenderer>().sprite = spr_bg_ll04;
        bg_ll05.GetComponent<SpriteRenderer>().sprite = spr_bg_ll05;
        bg_lll01.GetComponent<SpriteRenderer>().sprite = spr_bg_lll01;
        bg_lll02.GetComponent<SpriteRenderer>().sprite = spr_bg_lll02;
        bg_lll03.GetComponent<SpriteRenderer>().sprite = spr_bg_lll03;
        bg_lll04.GetComponent<SpriteRenderer>().sprite = spr_bg_lll04;
        bg_lll05.GetComponent<SpriteRenderer>().sprite = spr_bg_lll05;
        bg_r01.GetComponent<SpriteRenderer>().sprite = spr_bg_r01;
        bg_r02.GetComponent<SpriteRenderer>().sprite = spr_bg_r02;
        bg_r03.GetComponent<SpriteRenderer>().sprite = spr_bg_r03;
        bg_r04.GetComponent<SpriteRenderer>().sprite = spr_bg_r04;
        bg_r05.GetComponent<SpriteRenderer>().sprite = spr_bg_r05;
        bg_rr01.GetComponent<SpriteRenderer>().sprite = spr_bg_rr01;
        bg_rr02.GetComponent<SpriteRenderer>().sprite = spr_bg_rr02;
        bg_rr03.GetComponent<SpriteRenderer>().sprite = spr_bg_rr03;
        bg_rr04.GetComponent<SpriteRenderer>().sprite = spr_bg_rr04;
        bg_rr05.GetComponent<SpriteRenderer>().sprite = spr_bg_rr05;
        bg_rrr01.GetComponent<SpriteRenderer>().sprite = spr_bg_rrr01;
        bg_rrr02.GetComponent<SpriteRenderer>().sprite = spr_bg_rrr02;
        bg_rrr03.GetComponent<SpriteRenderer>().sprite = spr_bg_rrr03;
        bg_rrr04.GetComponent<SpriteRenderer>().sprite = spr_bg_rrr04;
        bg_rrr05.GetComponent<SpriteRenderer>().sprite = spr_bg_rrr05;
        bg_c01.GetComponent<SpriteRenderer>().sprite = spr_bg_c01;
        bg_c02.GetComponent<SpriteRenderer>().sprite = spr_bg_c02;
        bg_c03.GetComponent<SpriteRenderer>().sprite = spr_bg_c03;
        bg_c04.GetComponent<SpriteRenderer>().sprite = spr_bg_c04;
        bg_c05.GetComponent<SpriteRenderer>().sprite = spr_bg_c05;
        bg_c06.GetComponent<SpriteRenderer>().sprite = spr_bg_c06;
        bg_sl01.GetComponent<SpriteRenderer>().sprite = spr_bg_sl01;
        bg_sl02.GetComponent<SpriteRenderer>().sprite = spr_bg_sl02;
        bg_sl03.GetComponent<SpriteRenderer>().sprite = spr_bg_sl03;
        bg_sl04.GetComponent<SpriteRenderer>().sprite = spr_bg_sl04;
        bg_sl05.GetComponent<SpriteRenderer>().sprite = spr_bg_sl05;
        bg_sl06.GetComponent<SpriteRenderer>().sprite = spr_bg_sl06;
        bg_sr01.GetComponent<SpriteRenderer>().sprite = spr_bg_sr01;
        bg_sr02.GetComponent<SpriteRenderer>().sprite = spr_bg_sr02;
        bg_sr03.GetComponent<SpriteRenderer>().sprite = spr_bg_sr03;
        bg_sr04.GetComponent<SpriteRenderer>().sprite = spr_bg_sr04;
        bg_sr05.GetComponent<SpriteRenderer>().sprite = spr_bg_sr05;
    }

    /// <summary>
    /// Unloads the texture the sprite draws from as well as the sprite itself. The texture is read
    /// through spr before the sprite is unloaded. A null entry, as on the first call or after a
    /// failed load, is skipped.
    /// </summary>
    private void ReleaseSprite(Sprite spr)
    {
        if (spr != null)
        {
            Resources.UnloadAsset(spr.texture);
            Resources.UnloadAsset(spr);
        }
    }

    /// <summary>
    /// Works in three passes: it unloads every stored asset, clears the fields, and then clears the
    /// renderers. A second call in a row finds only nulls and just clears the renderers again.
    /// </summary>
    private void ReleaseBGImages()
    {
        ReleaseSprite(spr_bg_l01);
        ReleaseSprite(spr_bg_l02);
        ReleaseSprite(spr_bg_l03);
        ReleaseSprite(spr_bg_l04);
        ReleaseSprite(spr_bg_l05);
        ReleaseSprite(spr_bg_ll01);
        ReleaseSprite(spr_bg_ll02);
        ReleaseSprite(spr_bg_ll03);
        ReleaseSprite(spr_bg_ll04);
        ReleaseSprite(spr_bg_ll05);
        ReleaseSprite(spr_bg_lll01);
        ReleaseSprite(spr_bg_lll02);
        ReleaseSprite(spr_bg_lll03);
        ReleaseSprite(spr_bg_lll04);
        ReleaseSprite(spr_bg_lll05);
        ReleaseSprite(spr_bg_r01);
        ReleaseSprite(spr_bg_r02);
        ReleaseSprite(spr_bg_r03);
        ReleaseSprite(spr_bg_r04);
        ReleaseSprite(spr_bg_r05);
        ReleaseSprite(spr_bg_rr01);
        ReleaseSprite(spr_bg_rr02);
        ReleaseSprite(spr_bg_rr03);
        ReleaseSprite(spr_bg_rr04);
        ReleaseSprite(spr_bg_rr05);
        ReleaseSprite(spr_bg_rrr01);
        ReleaseSprite(spr_bg_rrr02);
        ReleaseSprite(spr_bg_rrr03);
        ReleaseSprite(spr_bg_rrr04);
        ReleaseSprite(spr_bg_rrr05);
        ReleaseSprite(spr_bg_c01);
        ReleaseSprite(spr_bg_c02);
        ReleaseSprite(spr_bg_c03);
        ReleaseSprite(spr_bg_c04);
        ReleaseSprite(spr_bg_c05);
        ReleaseSprite(spr_bg_c06);
        ReleaseSprite(spr_bg_sl01);
        ReleaseSprite(spr_bg_sl02);
        ReleaseSprite(spr_bg_sl03);
        ReleaseSprite(spr_bg_sl04);
        ReleaseSprite(spr_bg_sl05);
        ReleaseSprite(spr_bg_sl06);
        ReleaseSprite(spr_bg_sr01);
        ReleaseSprite(spr_bg_sr02);
        ReleaseSprite(spr_bg_sr03);
        ReleaseSprite(spr_bg_sr04);
        ReleaseSprite(spr_bg_sr05);
        // Clearing the fields makes a repeated release harmless, because ReleaseSprite then sees
        // null for each entry and skips it.
        spr_bg_l01 = null;
        spr_bg_l02 = null;
        spr_bg_l03 = null;
        spr_bg_l04 = null;
        spr_bg_l05 = null;
        spr_bg_ll01 = null;
        spr_bg_ll02 = null;
        spr_bg_ll03 = null;
        spr_bg_ll04 = null;
        spr_bg_ll05 = null;
        spr_bg_lll01 = null;
        spr_bg_lll02 = null;
        spr_bg_lll03 = null;
        spr_bg_lll04 = null;
        spr_bg_lll05 = null;
        spr_bg_r01 = null;
        spr_bg_r02 = null;
        spr_bg_r03 = null;
        spr_bg_r04 = null;
        spr_bg_r05 = null;
        spr_bg_rr01 = null;
        spr_bg_rr02 = null;
        spr_bg_rr03 = null;
        spr_bg_rr04 = null;
        spr_bg_rr05 = null;
        spr_bg_rrr01 = null;
        spr_bg_rrr02 = null;
        spr_bg_rrr03 = null;
        spr_bg_rrr04 = null;
        spr_bg_rrr05 = null;
        spr_bg_c01 = null;
        spr_bg_c02 = null;
        spr_bg_c03 = null;
        spr_bg_c04 = null;
        spr_bg_c05 = null;
        spr_bg_c06 = null;
        spr_bg_sl01 = null;
        spr_bg_sl02 = null;
        spr_bg_sl03 = null;
        spr_bg_sl04 = null;
        spr_bg_sl05 = null;
        spr_bg_sl06 = null;
        spr_bg_sr01 = null;
        spr_bg_sr02 = null;
        spr_bg_sr03 = null;
        spr_bg_sr04 = null;
        spr_bg_sr05 = null;

        // The renderers are emptied too, so between this release and the next load, or after
        // OnDestroy, none of them keeps showing a sprite whose asset has been unloaded.
        bg_l01.GetComponent<SpriteRenderer>().sprite = null;
        bg_l02.GetComponent<SpriteRenderer>().sprite = null;
        bg_l03.GetComponent<SpriteRenderer>().sprite = null;
        bg_l04.GetComponent<SpriteRenderer>().sprite = null;
        bg_l05.GetComponent<SpriteRenderer>().sprite = null;
        bg_ll01.GetComponent<SpriteRenderer>().sprite = null;
        bg_ll02.GetComponent<SpriteRenderer>().sprite = null;
        bg_ll03.GetComponent<SpriteRenderer>().sprite = null;
        bg_ll04.GetComponent<SpriteRenderer>().sprite = null;
        bg_ll05.GetComponent<SpriteRenderer>().sprite = null;
        bg_lll01.GetComponent<SpriteRenderer>().sprite = null;
        bg_lll02.GetComponent<SpriteRenderer>().sprite = null;
        bg_lll03.GetComponent<SpriteRenderer>().sprite = null;
        bg_lll04.GetComponent<SpriteRenderer>().sprite = null;
        bg_lll05.GetComponent<SpriteRenderer>().sprite = null;
        bg_r01.GetComponent<SpriteRenderer>().sprite = null;
        bg_r02.GetComponent<SpriteRenderer>().sprite = null;
        bg_r03.GetComponent<SpriteRenderer>().sprite = null;
        bg_r04.GetComponent<SpriteRenderer>().sprite = null;
        bg_r05.GetComponent<SpriteRenderer>().sprite = null;
        bg_rr01.GetComponent<SpriteRenderer>().sprite = null;
        bg_rr02.GetComponent<SpriteRenderer>().sprite = null;
        bg_rr03.GetComponent<SpriteRenderer>().sprite = null;
        bg_rr04.GetComponent<SpriteRenderer>().sprite = null;
        bg_rr05.GetComponent<SpriteRenderer>().sprite = null;
        bg_rrr01.GetComponent<SpriteRenderer>().sprite = null;
        bg_rrr02.GetComponent<SpriteRenderer>().sprite = null;
        bg_rrr03.GetComponent<SpriteRenderer>().sprite = null;
        bg_rrr04.GetComponent<SpriteRenderer>().sprite = null;
        bg_rrr05.GetComponent<SpriteRenderer>().sprite = null;
        bg_c01.GetComponent<SpriteRenderer>().sprite = null;
        bg_c02.GetComponent<SpriteRenderer>().sprite = null;
        bg_c03.GetComponent<SpriteRenderer>().sprite = null;
        bg_c04.GetComponent<SpriteRenderer>().sprite = null;
        bg_c05.GetComponent<SpriteRenderer>().sprite = null;
        bg_c06.GetComponent<SpriteRenderer>().sprite = null;
        bg_sl01.GetComponent<SpriteRenderer>().sprite = null;
        bg_sl02.GetComponent<SpriteRenderer>().sprite = null;
        bg_sl03.GetComponent<SpriteRenderer>().sprite = null;
        bg_sl04.GetComponent<SpriteRenderer>().sprite = null;
        bg_sl05.GetComponent<SpriteRenderer>().sprite = null;
        bg_sl06.GetComponent<SpriteRenderer>().sprite = null;
        bg_sr01.GetComponent<SpriteRenderer>().sprite = null;
        bg_sr02.GetComponent<SpriteRenderer>().sprite = null;
        bg_sr03.GetComponent<SpriteRenderer>().sprite = null;
        bg_sr04.GetComponent<SpriteRenderer>().sprite = null;
        bg_sr05.GetComponent<SpriteRenderer>().sprite = null;
    }
}
