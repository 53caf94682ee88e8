/*
 * Plays a timed intro: after a two-second pause it types one of six code snippets into a TextMesh
 * with key sounds and a cursor, then spawns 80 copies of the CalneVel prefab at random spots,
 * fades in the logo and later a second overlay, and loads the next scene. Update drives every
 * phase from per-frame timers. Each timer's starting value keeps its phase idle until the phase
 * before it sets the timer. A skip input only raises Time.timeScale to 5, which speeds every timer
 * up; Awake sets it back to 1.
 */
using UnityEngine;

public class CalneVelIntro : MonoBehaviour
{
    public Transform CalneVel;
    public AudioClip[] keySounds;

    private float height;
    private float width;
    private float widthHalf;
    private TextMesh txtMesh;
    private string textToWrite;
    private float keyTimer;
    private int txtIndex;
    private float blinkTimer;
    private int spamAmt;
    private Transform fade;
    private Transform fade2;
    private Transform logo;
    private bool showLogo;
    private bool faded2;
    private float loadTimer;
    private int square;

    /// <summary>
    /// Start values: initialTimer delays typing by 2 s, keyTimerBase gives 0.05 s per character,
    /// blinkTimerBase sets a 0.5 s cursor half-period, and the huge spamTimer keeps spawning off
    /// until typing ends.
    /// </summary>
    float initialTimer = 2f;
    float keyTimerBase = 0.05f;
    float blinkTimerBase = 0.5f;
    float spamTimer = 99999f;

    void Awake() {
        // Visible world size of the orthographic camera. For example, size 10 and aspect 16:9 give
        // height 20, width about 35.6 and widthHalf about 17.8, which GetRandomPos uses to keep
        // spawns inside the screen edges.
        height = 2f * Camera.main.orthographicSize;
        width = height * Camera.main.aspect;
        widthHalf = width / 2f;

        fade = transform.Find("Fade");
        // All three overlays start fully transparent; their Simple_Fade components are reset later
        // in Update.
        fade.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 0);
        fade2 = transform.Find("Fade2");
        fade2.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 0);

        logo = transform.Find("Logo");
        logo.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 0);

        txtMesh = transform.Find("Text").GetComponent<TextMesh>();
        txtMesh.text = string.Empty;
        string codeSnippet1 = "print(BelvaVo_Logo);";
        string[] textToWriteArr = new string[] {
            "while (true) {\n" +
            "\t\t\t\tprint(BelvaVo_Logo);\n" +
            "}",

            "while (1 == 1) {\n" +
            "\t\t\t\tprint(BelvaVo_Logo);\n" +
            "}",

            "for (int i=0; i<1; i--) {\n" +
            "\t\t\t\t" + codeSnippet1 + "\n" +
            "}",

            "for (int i=0; i<1; i++) {\n" +
            "\t\t\t\t" + codeSnippet1 + "\n" +
            "\t\t\t\tif (i == 0) i--;\n" +
            "}",

            "do {\n" +
            "\t\t\t\t" + codeSnippet1 + "\n" +
            "} while (true);",

            "int count = 0;\n" +
            "do {\n" +
            "\t\t\t\t" + codeSnippet1 + "\n" +
            "\t\t\t\tcount++;\n" +
            "} while (count > 0);"
        };
        textToWrite = textToWriteArr[UnityEngine.Random.Range(0, textToWriteArr.Length)];

        Time.timeScale = 1f;
    }

    void Update() {
        initialTimer -= Time.deltaTime;
        // The text is built from the characters typed so far before this frame's key is added, so
        // each new character appears one frame after its sound.
        string textStr = string.Empty + textToWrite.Substring(0, txtIndex);

        if (initialTimer <= 0) {
            keyTimer -= Time.deltaTime;
            if (keyTimer <= 0) {
                // Adding the period instead of assigning it keeps the 0.05 s cadence when a frame
                // overshoots; still at most one character is typed per frame.
                keyTimer += keyTimerBase;

                // Tab characters are typed silently.
                if (textToWrite.Substring(txtIndex, 1) != "\t") {
                    PlayClip(keySounds[UnityEngine.Random.Range(0, keySounds.Length)]);
                }

                txtIndex++;
                if (txtIndex >= textToWrite.Length) {
                    // Typing is done: the huge keyTimer stops further keys, switches the cursor
                    // back to blinking (keyTimer > 10), and spawning starts 2 s later.
                    keyTimer = 9999999f;
                    txtIndex = textToWrite.Length;
                    spamTimer = 2f;
                }
            }
        }

        // While waiting or after typing, blinkTimer runs from 0.5 down to 0 with no cursor, then
        // shows "|" until -0.5 and resets, giving 0.5 s off and 0.5 s on. During typing the cursor
        // stays shown.
        if (initialTimer > 0 || keyTimer > 10f) {
            blinkTimer -= Time.deltaTime;
            if (blinkTimer <= 0f) {
                textStr += "|";

                if (blinkTimer <= -.5f) {
                    blinkTimer = blinkTimerBase;
                }
            }
        }
        else {
            textStr += "|";
        }
        txtMesh.text = textStr;

        spamTimer -= Time.deltaTime;
        if (spamTimer <= 0f) {
            // Adds one prefab copy every 0.02 s, at most one per frame, so 80 copies take at least
            // 1.6 s.
            spamTimer += 0.02f;
            Transform t = Instantiate<Transform>(CalneVel);
            t.parent = transform;
            t.localPosition = GetRandomPos();
            spamAmt++;
        }

        if (spamAmt >= 80) {
            // showLogo makes the fade and logo resets run only once.
            if (!showLogo) {
                showLogo = true;
                fade.GetComponent<Simple_Fade>().reset();
                logo.GetComponent<Simple_Fade>().reset();
            }

            // The logo grows by 1% of its current x and z size per second, compounding; y stays at
            // 1.
            logo.localScale = new Vector3(logo.localScale.x + (logo.localScale.x * 0.01f * Time.deltaTime), 1, logo.localScale.z + (logo.localScale.z * 0.01f * Time.deltaTime));
            loadTimer += Time.deltaTime;

            // The second overlay starts fading 4 s after the 80th spawn. From 5.5 s on, LoadMenu
            // is called on every frame while loadTimer stays at or above that value.
            if (loadTimer >= 4f && !faded2) {
                faded2 = true;
                fade2.GetComponent<Simple_Fade>().reset();
            }

            if (loadTimer >= 5.5f) {
                LoadMenu();
            }
        }

        bool bEarlyEnding = Input.GetKeyDown(KeyCode.Escape);
        string controllerLetter;
        // Controller button names get a platform prefix: "L_" on Linux, "M_" in the macOS editor
        // and player, and none elsewhere.
        switch (Application.platform) {
            default:
                controllerLetter = string.Empty;
                break;
            case RuntimePlatform.LinuxPlayer:
                controllerLetter = "L_";
                break;
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
                controllerLetter = "M_";
                break;
        }
        bEarlyEnding = bEarlyEnding || Input.GetButtonDown(controllerLetter + "AButton") || Input.GetButtonDown(controllerLetter + "StartButton");

        if (bEarlyEnding) {
            // Skipping speeds everything up fivefold rather than jumping ahead.
            Time.timeScale = 5f;
        }
    }

    private void LoadMenu() {
        // Goes to the ChooseLanguage scene when Options asks for it, otherwise to the main menu.
        if (Options.ShowChooseLanguage()) Loader.Load("ChooseLanguage");
        else Loader.LoadMainMenu();
    }

    private Vector3 GetRandomPos() {
        // x stays 3.2 units inside each screen edge, z covers -7.9 to 8.4, and y is fixed at 1.
        return new Vector3(UnityEngine.Random.Range(-widthHalf + 3.2f, widthHalf - 3.2f), 1, UnityEngine.Random.Range(-7.9f, 8.4f));
    }

    /// <summary>
    /// Goes through the overload chain with position zero, priority 128 and the ambient volume from
    /// Options, then sets spatialBlend to 0 so the key sound plays fully 2D.
    /// </summary>
    private static AudioSource PlayClip(AudioClip clip) {
        AudioSource source = PlayClipAtPoint(clip, Vector3.zero);
        source.spatialBlend = 0f;
        return source;
    }

    private static AudioSource PlayClipAtPoint(AudioClip clip, Vector3 pos) {
        return PlayClipAtPoint(clip, pos, 128);
    }

    private static AudioSource PlayClipAtPoint(AudioClip clip, Vector3 pos, int priority) {
        return PlayClipAtPoint(clip, pos, priority, Options.GetAudio(Sound_Manager.AudioType.Ambient));
    }

    private static AudioSource PlayClipAtPoint(AudioClip clip, Vector3 pos, int priority, float vol) {
        // Each sound gets its own temporary object, destroyed after the clip's length.
        GameObject go = new GameObject("TempAudio");
        go.transform.position = pos;
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = clip;
        source.priority = priority;
        source.spatialBlend = 0.5f;
        source.volume = vol;
        source.Play();
        Destroy(go, clip.length);
        return source;
    }
}
