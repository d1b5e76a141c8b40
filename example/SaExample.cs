/*
 * Runs ten demonstrations of the reusable components, each on a freshly built scene. Start
 * registers the builders for Components and Other, resets the back button's static first level and
 * the Other build counter, loads Components and steps one frame. BuildComponents lays out a label,
 * a status bar, a textured sprite, buttons that open a URL, send a message or load Other, a back
 * button and a level loader. BuildOther only counts its builds and adds a camera and its own back
 * button. The demos act through pointer presses, level loads and single frame steps, then print
 * what the components show. otherLoads and sharedMaterial carry state from the builders to the
 * demos.
 */
using System;
using UnityEngine;

/// <summary>
/// `dotnet run --project example -- sa`: the reusable components in a small scene, "Components", and
/// the scene it loads, "Other", driven through the engine stand-in; each demo prints what it did.
/// </summary>
public static class SaExample
{
    /// <summary>
    /// Counts how many times Other has been built since the last Start.
    /// </summary>
    public static int otherLoads;
    /// <summary>
    /// The Texture object's renderer material, captured at build time so the Texture demo can check
    /// that SA_Texture works on its own copy.
    /// </summary>
    static Material sharedMaterial;

    /// <summary>
    /// Target of SendButton: its method name matches the button's MethodName.
    /// </summary>
    class Receiver : MonoBehaviour
    {
        void OnButton() { Console.WriteLine("[receiver] OnButton"); }
    }

    public static void Run()
    {
        // Each demo calls Start itself, so each runs on a fresh Components scene whatever ran
        // before.
        Label();
        StatusBar();
        Texture();
        ScreenShot();
        LevelLoader();
        ClickActions();
        BackButton();
        XScale();
        Placement();
        Singleton();
    }

    /// <summary>Starts the program afresh on the Components scene.</summary>
    public static void Start()
    {
        Player.Register("Components", BuildComponents);
        Player.Register("Other", BuildOther);
        // Static, so without this reset the previous demo's value would carry into the next.
        SA_BackButton.firstLevel = string.Empty;
        otherLoads = 0;
        Player.Start("Components");
        // One frame is stepped before the demo acts on the scene.
        Player.Step();
    }

    static GameObject Make(string name, float x, float y)
    {
        GameObject go = new GameObject(name);
        go.transform.position = new Vector3(x, y, 0f);
        return go;
    }

    /// <summary>
    /// The BoxCollider makes the button hittable by the pointer. DefaultPreviewButton then
    /// dispatches "click" when the pointer is released over it.
    /// </summary>
    static GameObject MakeButton(string name, float x, float y)
    {
        GameObject button = Make(name, x, y);
        button.AddComponent<BoxCollider>();
        button.AddComponent<DefaultPreviewButton>();
        return button;
    }

    /// <summary>
    /// Its SpriteRenderer and BoxCollider are what the BackButton demo reports as shown and
    /// clickable.
    /// </summary>
    static void MakeBackButton(string name, float x, float y)
    {
        GameObject button = Make(name, x, y);
        button.AddComponent<SpriteRenderer>();
        button.AddComponent<BoxCollider>();
        button.AddComponent<SA_BackButton>();
    }

    static void MakeCamera()
    {
        // The camera stands 10 units in front of the z = 0 plane where every object is placed.
        Make("Main Camera", 0f, 0f).AddComponent<Camera>().transform.position = new Vector3(0f, 0f, -10f);
    }

    static void BuildComponents()
    {
        MakeCamera();
        GameObject label = Make("Label", 0f, 4f);
        label.AddComponent<SA_Label>();
        // The label gets two TextMesh children, both of which the Label demo reads back.
        new GameObject("Text1").AddComponent<TextMesh>().transform.parent = label.transform;
        new GameObject("Text2").AddComponent<TextMesh>().transform.parent = label.transform;

        SA_StatusBar statusBar = Make("StatusBar", 0f, 4.5f).AddComponent<SA_StatusBar>();
        statusBar.title = new GameObject("Title").AddComponent<TextMesh>();
        statusBar.shadow = new GameObject("Shadow").AddComponent<TextMesh>();

        GameObject texture = Make("Texture", -2f, -1f);
        // The material is read before SA_Texture is added, so it is the renderer's material as
        // first built.
        sharedMaterial = texture.AddComponent<SpriteRenderer>().material;
        sharedMaterial.name = "Shared";
        texture.AddComponent<SA_Texture>();

        MakeButton("UrlButton", -2f, 3f).AddComponent<SAOpenUrlOnClick>().url = "https://example.com/more-games";
        SASendMessageOnClick send = MakeButton("SendButton", 0f, 3f).AddComponent<SASendMessageOnClick>();
        send.Reciver = Make("Receiver", 0f, -4f);
        send.Reciver.AddComponent<Receiver>();
        send.MethodName = "OnButton";
        // Shares the receiver but names a method it lacks, to show the click is ignored.
        SASendMessageOnClick missing = MakeButton("MissingButton", 2f, 3f).AddComponent<SASendMessageOnClick>();
        missing.Reciver = send.Reciver;
        missing.MethodName = "NoSuchMethod";
        MakeButton("SceneButton", -2f, 1.5f).AddComponent<SALoadedSceneOnClick>().levelName = "Other";
        MakeBackButton("BackButton", 2f, -3f);
        // This object is what SALevelLoader.instance finds in the scene.
        Make("Scene Loader", 0f, 0f).AddComponent<SALevelLoader>();
    }

    static void BuildOther()
    {
        otherLoads++;
        MakeCamera();
        MakeBackButton("OtherBackButton", -2f, -3f);
    }

    public static void Click(GameObject button)
    {
        // The button's world position is turned into screen pixels and clicked there. One Step
        // follows so the click is handled.
        Vector3 p = Camera.main.WorldToScreenPoint(button.transform.position);
        Player.Press(p.x, p.y);
        Player.Release(p.x, p.y);
        Player.Step();
    }

    static GameObject Find(string name)
    {
        // Returns null when no object has the name, which the BackButton demo checks for
        // OtherBackButton.
        return Array.Find(Player.Objects, o => o.name == name);
    }

    public static void Label()
    {
        Start();
        SA_Label label = UnityEngine.Object.FindObjectOfType<SA_Label>();
        label.text = "Spider";
        TextMesh[] texts = label.GetComponentsInChildren<TextMesh>();
        // Reads both child texts and the label's own property after one assignment.
        Console.WriteLine("1. SA_Label: set \"Spider\", Text1 = " + texts[0].text + ", Text2 = " + texts[1].text + "; read: " + label.text);
    }

    public static void StatusBar()
    {
        Start();
        // The text is set through the static property, without a reference to any bar.
        SA_StatusBar.text = "Level 3";
        SA_StatusBar bar = UnityEngine.Object.FindObjectOfType<SA_StatusBar>();
        Console.WriteLine("2. SA_StatusBar: set \"Level 3\", title = " + bar.title.text + ", shadow = " + bar.shadow.text + "; read: " + SA_StatusBar.text);
        SALevelLoader.instance.LoadLevel("Other");
        Player.Step();
        // Read again after loading Other, which has no status bar.
        Console.WriteLine("2. SA_StatusBar: on a scene without one, read: \"" + SA_StatusBar.text + "\"");
    }

    public static void Texture()
    {
        Start();
        SA_Texture texture = UnityEngine.Object.FindObjectOfType<SA_Texture>();
        // A 4 by 4 image named "cover" is assigned, then read back by name.
        Texture2D image = new Texture2D(4, 4, TextureFormat.ARGB32, false);
        image.name = "cover";
        texture.texture = image;
        Console.WriteLine("3. SA_Texture: its own copy of the \"" + texture.renderer.material.name + "\" material: " + (texture.renderer.material != sharedMaterial) +
                          "; texture set \"cover\", read: \"" + texture.texture.name + "\", shared material untouched: " + (sharedMaterial.mainTexture == null));
    }

    public static void ScreenShot()
    {
        Start();
        // The callback is set before the request, and the Step below gives the maker a frame to
        // deliver it.
        SA_ScreenShotMaker.instance.OnScreenshotReady = tex =>
            Console.WriteLine("4. SA_ScreenShotMaker: screenshot ready, " + tex.width + " x " + tex.height);
        SA_ScreenShotMaker.instance.GetScreenshot();
        Console.WriteLine("4. SA_ScreenShotMaker: screenshot asked for");
        Player.Step();
    }

    public static void LevelLoader()
    {
        Start();
        SALevelLoader loader = SALevelLoader.instance;
        loader.LoadLevel("Other");
        Player.Step();
        Console.WriteLine("5. SALevelLoader: LoadLevel(\"Other\") loaded " + Application.loadedLevelName);
        // otherLoads counts each build of Other, so a reload by Restart shows as a second build.
        SALevelLoader.instance.Restart();
        Player.Step();
        // Comparing with the saved loader shows whether the same instance survived both loads.
        Console.WriteLine("5. SALevelLoader: Restart loaded " + Application.loadedLevelName + " again, built " + otherLoads +
                          " times; the loader outlived the loads: " + (SALevelLoader.instance == loader));
    }

    public static void ClickActions()
    {
        Start();
        Console.WriteLine("6. click SAOpenUrlOnClick:");
        Click(Find("UrlButton"));
        Console.WriteLine("6. click SASendMessageOnClick:");
        Click(Find("SendButton"));
        Console.WriteLine("6. click SASendMessageOnClick for a method the receiver lacks: ignored");
        // The message is printed before the click because the click itself prints nothing.
        Click(Find("MissingButton"));
        Click(Find("SceneButton"));
        Console.WriteLine("6. click SALoadedSceneOnClick: loaded " + Application.loadedLevelName);
    }

    public static void BackButton()
    {
        Start();
        GameObject back = Find("BackButton");
        // Clicked while still on the first level loaded since Start.
        Click(back);
        Console.WriteLine("7. SA_BackButton on " + Application.loadedLevelName + ": shown " + back.GetComponent<SpriteRenderer>().enabled +
                          ", clickable " + back.GetComponent<BoxCollider>().enabled + "; after a click still on " + Application.loadedLevelName);
        SALevelLoader.instance.LoadLevel("Other");
        Player.Step();
        // Two frames are stepped after the load before the button and the scene are read.
        Player.Step();
        Console.WriteLine("7. SA_BackButton on " + Application.loadedLevelName + ": shown " + back.GetComponent<SpriteRenderer>().enabled +
                          ", clickable " + back.GetComponent<BoxCollider>().enabled + "; the scene's own back button removed itself: " + (Find("OtherBackButton") == null));
        // The button object from Components is still referenced and clicked after the move to
        // Other.
        Click(back);
        Console.WriteLine("7. SA_BackButton clicked: back on " + Application.loadedLevelName);
    }

    /// <summary>
    /// Width in screen pixels of the renderer's bounds, through Camera.main.
    /// </summary>
    static float ScreenWidth(GameObject go) { return PreviewScreenUtil.getObjectBounds(go).width; }

    public static GameObject Scaled(string name, float width, bool scaleDownOnly)
    {
        GameObject go = Make(name, 0f, -2f);
        // The object stays inactive while XScaleModifayer is added and configured. The first width
        // printed is therefore the unscaled one, and activation lets the modifier run with
        // XMaxSize and scaleDownOnly already set.
        go.SetActive(false);
        go.AddComponent<SpriteRenderer>();
        // Width in world units comes from the x scale alone.
        go.transform.localScale = new Vector3(width, 1f, 1f);
        XScaleModifayer modifier = go.AddComponent<XScaleModifayer>();
        modifier.XMaxSize = 50f;
        modifier.scaleDownOnly = scaleDownOnly;
        Console.Write("8. XScaleModifayer (50 %, scaleDownOnly " + scaleDownOnly + "): " + ScreenWidth(go) + " px wide -> ");
        go.SetActive(true);
        Console.WriteLine(ScreenWidth(go) + " px of a " + Screen.width + " px screen");
        return go;
    }

    public static void XScale()
    {
        Start();
        // Wide and free to scale either way, then narrow and wide with scaleDownOnly set.
        Scaled("Wide", 4f, false);
        Scaled("Narrow", 1f, true);
        Scaled("Wide", 4f, true);
    }

    public static void Placement()
    {
        Start();
        GameObject placed = Make("Placed", 0f, 0f);
        foreach (ScreenPosition position in Enum.GetValues(typeof(ScreenPosition)))
        {
            // Each ScreenPosition value is tried with a 20 by 10 pixel margin from the edge, and
            // the result is printed in screen pixels to one decimal.
            placed.ScreenPlacement(position, new Vector2(20f, 10f));
            Vector3 p = Camera.main.WorldToScreenPoint(placed.transform.position);
            Console.WriteLine("9. ScreenPlacement " + position + " with (20, 10) px from the edge: screen (" + Math.Round(p.x, 1) + ", " + Math.Round(p.y, 1) + ")");
        }
        Camera side = Make("Side Camera", 100f, 0f).AddComponent<Camera>();
        side.transform.position = new Vector3(100f, 0f, -10f);
        // Placed through a second camera 100 units to the right, so the printed world position
        // shows which camera was used.
        placed.transform.ScreenPlacement(ScreenPosition.Middle, side);
        Console.WriteLine("9. ScreenPlacement Middle through a camera at x 100: world " + placed.transform.position);
    }

    public static void Singleton()
    {
        Start();
        Console.WriteLine("10. SAC_Singleton: SALevelLoader.instance found \"" + SALevelLoader.instance.name + "\" in the scene");
        // IsDestroyed is read before instance is touched, then again after reading instance
        // creates the object.
        Console.Write("10. SAC_Singleton: SA_ScreenShotMaker.IsDestroyed " + SA_ScreenShotMaker.IsDestroyed);
        Console.WriteLine(", instance made \"" + SA_ScreenShotMaker.instance.name + "\", IsDestroyed " + SA_ScreenShotMaker.IsDestroyed);
        UnityEngine.Object.Destroy(SA_ScreenShotMaker.instance.gameObject);
        // A frame is stepped after Destroy before IsDestroyed is read again.
        Player.Step();
        Console.WriteLine("10. SAC_Singleton: after Destroy, IsDestroyed " + SA_ScreenShotMaker.IsDestroyed);
    }
}
