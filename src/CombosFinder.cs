/*
 * Drives the weapon-style selection screen: on Start it links its combo lists to those of a shared
 * TextureConfigure asset, wires the screen's buttons by name, and steps a Fungus flowchart by
 * sending it messages. A style button records styleSelected and lights its highlight. Accept gives
 * defaultPlayer one default combo and saves the style name to PlayerPrefs, while the all-combos
 * button picks a random default instead. SetStyleForSavePool and SetStyle later turn styleSelected
 * into a combo pool, the first into the save asset and the second into PlayerCombosPool, after
 * which this object destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Fungus;

public class CombosFinder : MonoBehaviour
{
    /// <summary>
    /// Only the first object to wake is stored here, and DontDestroyOnLoad keeps that object across
    /// scene loads.
    /// </summary>
    static CombosFinder instance;
    /// <summary>
    /// Per-style default combos: the matching one goes to defaultPlayer on Accept and is then taken
    /// out of the built pools, since the player already owns it.
    /// </summary>
    public Combos warSbDefaultCombo;
    public Combos longSbDefaultCombo;
    public Combos singleSbDefaultCombo;
    /// <summary>
    /// SelectStyle indexes these as 0 war, 1 long and 2 single, so at least three entries are
    /// needed.
    /// </summary>
    public GameObject[] selectBG;
    public Button btn_War, btn_Long, btn_Single, btn_Accept, btn_all, btn_guideOn, btn_guideOff;
    /// <summary>
    /// Its combos list holds the one chosen default combo. SetStyle reads combos[0] in the Common
    /// case, so a choice must be made before that.
    /// </summary>
    public EnemysSO defaultPlayer;

    /// <summary>
    /// Start assigns the TextureConfigure lists themselves, not copies, so a change made through
    /// these lists shows in the asset's lists.
    /// </summary>
    public List<Combos> warSaberCombos = new List<Combos>();
    public List<Combos> longSaberCombos = new List<Combos>();
    public List<Combos> singleSaberCombos = new List<Combos>();
    public List<Combos> commonCombos = new List<Combos>();
    /// <summary>
    /// Start resets this to NONE, which keeps Accept, SetStyle and SetStyleForSavePool from acting
    /// until a style button is pressed.
    /// </summary>
    public Style styleSelected = Style.WarSaber;
    public TextureConfigure textureConfigure;

    public Button leftHandBtn,rightHandBtn;
    Flowchart flowchart;

    public static CombosFinder Instance
    {
        // The setter discards any value, so instance is only ever assigned in Awake.
        set { }

        get
        {
            return instance;
        }
    }
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            // A later copy destroys only this component and leaves its GameObject in place, so the
            // first instance stays the one returned.
            DestroyImmediate(this);
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        // Each new selection clears the save pool flag and zeroes the level and upgrade count of
        // every extra combo in the asset, so they start again from zero.
        textureConfigure.saveBasic.pCombosPoolEnabled = false;
        if (textureConfigure.updateExtraCombos.Count > 0)
        {
            for (int i = 0; i < textureConfigure.updateExtraCombos.Count; i++)
            {
                textureConfigure.updateExtraCombos[i].level = 0;
                textureConfigure.updateExtraCombos[i].updateTimes = 0;
            }
        }
        EventManager.Instance.PostNotification(EVENT_TYPE.UIBlack_Fade_Out, this, null);
        // A nonzero LR_HAND means the hand was chosen before, so weapon selection starts now;
        // otherwise the hand buttons set up below start it once a hand is picked.
        if (PlayerPrefs.GetInt("LR_HAND") != 0)
        {
            flowchart.SendFungusMessage("weaponSelectStart");
        }
        commonCombos = textureConfigure.commonCombos;
        warSaberCombos = textureConfigure.warSaberCombos;
        longSaberCombos = textureConfigure.longSaberCombos;
        singleSaberCombos = textureConfigure.singleSaberCombos;
        styleSelected = Style.NONE;

        // Buttons are found by exact GameObject name, so a renamed or missing object makes
        // GetComponent throw here.
        GameObject.Find("Button_skip").GetComponent<Button>().onClick.AddListener(() =>
        {
            flowchart.SendFungusMessage("skip");
            flowchart.StopAllBlocks();
        });

        btn_War = GameObject.Find("Button_WarSaber").GetComponent<Button>();
        btn_War.onClick.AddListener(()=> 
        {
            SelectStyle(Style.WarSaber);
            flowchart.SendFungusMessage("warSaberReading");
        });
        btn_Long = GameObject.Find("Button_LongSaber").GetComponent<Button>();
        btn_Long.onClick.AddListener(()=> 
        {
            SelectStyle(Style.LongSaber);
            flowchart.SendFungusMessage("longSaberReading");
        });
        btn_Single = GameObject.Find("Button_SingleSaber").GetComponent<Button>();
        btn_Single.onClick.AddListener(()=> 
        {
            SelectStyle(Style.SingleSaber);
            flowchart.SendFungusMessage("singleSaberReading");
        });
        btn_Accept = GameObject.Find("Button_Accept").GetComponent<Button>();
        btn_Accept.onClick.AddListener(()=> 
        {
            // Accept does nothing until a style is set. Common is given the long-saber default,
            // and every other style takes its own default through GetDefaultCombo, which also
            // resets it with InitBasicCombo.
            if (styleSelected != Style.NONE)
            {
                defaultPlayer.combos.Clear();
                if (styleSelected == Style.Common)
                {
                    longSbDefaultCombo.InitBasicCombo();
                    defaultPlayer.combos.Add(longSbDefaultCombo);
                }
                else
                {
                    defaultPlayer.combos.Add(GetDefaultCombo());
                }
                // After the style name is saved, the options background and the all-combos button
                // are removed, so the choice cannot be changed on this screen.
                UpdateStyle();
                Destroy(GameObject.Find("Image_Options_bg"));
                Destroy(GameObject.Find("Button_AllCombos"));
            }
        });
        btn_all = GameObject.Find("Button_AllCombos").GetComponent<Button>();
        btn_all.onClick.AddListener(()=> 
        {
            SelectStyle(Style.Common);
            UpdateStyle();
            defaultPlayer.combos.Clear();
            textureConfigure.player0.combos.Clear();
            // With int arguments Random.Range excludes the upper bound, so this picks 1, 2 or 3
            // with equal odds, giving the war, long or single default. Both defaultPlayer and
            // player0 get the same combo.
            switch(Random.Range(1, 4))
            {
                case 1:
                    defaultPlayer.combos.Add(warSbDefaultCombo);
                    textureConfigure.player0.combos.Add(warSbDefaultCombo);
                    break;
                case 2:
                    defaultPlayer.combos.Add(longSbDefaultCombo);
                    textureConfigure.player0.combos.Add(longSbDefaultCombo);
                    break;
                case 3:
                    defaultPlayer.combos.Add(singleSbDefaultCombo);
                    textureConfigure.player0.combos.Add(singleSbDefaultCombo);
                    break;
                default:
                    defaultPlayer.combos.Add(longSbDefaultCombo);
                    textureConfigure.player0.combos.Add(longSbDefaultCombo);
                    break;
            }
            // Fades the screen in with the value 2 and stores GuideMain as 0, so this path always
            // leaves the guide off.
            EventManager.Instance.PostNotification(EVENT_TYPE.UIBlack_Fade_In, this, new PassInt(2));
            PlayerPrefs.SetInt("GuideMain", 0);
        });
        btn_guideOn = GameObject.Find("Button_GuideOn").GetComponent<Button>();
        btn_guideOn.onClick.AddListener(()=> 
        {
            // The guide-on and guide-off buttons post the same fade and differ only in the
            // GuideMain value they store, 1 or 0.
            EventManager.Instance.PostNotification(EVENT_TYPE.UIBlack_Fade_In, this, new PassInt(2));
            PlayerPrefs.SetInt("GuideMain", 1);
        });
        btn_guideOff = GameObject.Find("Button_GuideOff").GetComponent<Button>();
        btn_guideOff.onClick.AddListener(() =>
        {
            EventManager.Instance.PostNotification(EVENT_TYPE.UIBlack_Fade_In, this, new PassInt(2));
            PlayerPrefs.SetInt("GuideMain", 0);
        });

        // The hand buttons exist only when no hand is stored, because otherwise OnEnable has
        // already removed the LR_Hand panel. Left stores 1 and right stores 2; both set the
        // asset's left flag, remove the panel two parents up and start weapon selection.
        if (PlayerPrefs.GetInt("LR_HAND") == 0)
        {
            leftHandBtn = GameObject.Find("LR_Hand/Image_bg/Button_LeftHand").GetComponent<Button>();
            leftHandBtn.onClick.AddListener(() =>
            {
                textureConfigure.left = true;
                PlayerPrefs.SetInt("LR_HAND", 1);
                Destroy(leftHandBtn.transform.parent.parent.gameObject);
                flowchart.SendFungusMessage("weaponSelectStart");
            });
            rightHandBtn = GameObject.Find("LR_Hand/Image_bg/Button_RightHand").GetComponent<Button>();
            rightHandBtn.onClick.AddListener(() =>
            {
                textureConfigure.left = false;
                PlayerPrefs.SetInt("LR_HAND", 2);
                Destroy(rightHandBtn.transform.parent.parent.gameObject);
                flowchart.SendFungusMessage("weaponSelectStart");
            });
        }
    }

    private void OnEnable()
    {
        // OnEnable runs before Start, so flowchart is ready by the time Start's code and handlers
        // send messages to it.
        flowchart = GameObject.Find("Flowchart").GetComponent<Flowchart>();
        if (PlayerPrefs.GetInt("LR_HAND") != 0)
        {
            Destroy(GameObject.Find("LR_Hand"));
        }
        
    }
    /// <summary>
    /// Resets the selected style's default combo with InitBasicCombo and returns it. Any other
    /// style, Common included, logs an error and returns null.
    /// </summary>
    Combos GetDefaultCombo()
    {
        switch (styleSelected)
        {
            case Style.WarSaber:
                warSbDefaultCombo.InitBasicCombo();
                return warSbDefaultCombo;

            case Style.LongSaber:
                longSbDefaultCombo.InitBasicCombo();
                return longSbDefaultCombo;

            case Style.SingleSaber:
                singleSbDefaultCombo.InitBasicCombo();
                return singleSbDefaultCombo;

            default:
                Debug.LogError("FUCKU");
                return null;

        }
    }
    /// <summary>
    /// Clears every highlight first, then sets styleSelected and shows the matching one; Common
    /// shows none. A style with no case here clears the highlights but leaves styleSelected as it
    /// was.
    /// </summary>
    void SelectStyle(Style style)
    {
        for (int i = 0; i < selectBG.Length; i++)
        {
            selectBG[i].SetActive(false);
        }
        switch(style)
        {
            case Style.WarSaber:
                styleSelected = Style.WarSaber;
                selectBG[0].SetActive(true);
                break;
            case Style.LongSaber:
                styleSelected = Style.LongSaber;
                selectBG[1].SetActive(true);
                break;
            case Style.SingleSaber:
                styleSelected = Style.SingleSaber;
                selectBG[2].SetActive(true);
                break;
            case Style.Common:
                styleSelected = Style.Common;
                break;

        }
    }
    /// <summary>
    /// Saves styleSelected under the PlayerPrefs key style as its enum name; a value with no case
    /// leaves the key unchanged.
    /// </summary>
    public void UpdateStyle()
    {
        switch (styleSelected)
        {
            case Style.WarSaber:
                PlayerPrefs.SetString("style", "WarSaber");
                break;
            case Style.LongSaber:
                PlayerPrefs.SetString("style", "LongSaber");
                break;
            case Style.SingleSaber:
                PlayerPrefs.SetString("style", "SingleSaber");
                break;
            case Style.Dagger:
                PlayerPrefs.SetString("style", "Dagger");
                break;
            case Style.Common:
                PlayerPrefs.SetString("style", "Common");
                break;
            case Style.NONE:
                PlayerPrefs.SetString("style", "NONE");
                break;
        }
    }

    /// <summary>
    /// Rebuilds PlayerCombosPool's pool from the non-extra combos of the chosen style, drops that
    /// style's default, adds the non-extra common combos, records the style and destroys this
    /// object. Example: four war combos, one of them extra and one the war default, plus two
    /// non-extra common combos, leave 2 + 2 = 4 in the pool. List.Remove takes out only the first
    /// match, so a default listed twice stays in once.
    /// </summary>
    public void SetStyle()
    {
        if(styleSelected != Style.NONE)
        {
            PlayerCombosPool.Instance.pCombosPool.Clear();

            switch (styleSelected)
            {
                case Style.WarSaber:
                    foreach (Combos c in warSaberCombos)
                    {
                        if (!c.isExtra)
                        {
                            PlayerCombosPool.Instance.pCombosPool.Add(c);
                        }
                    }
                    if (PlayerCombosPool.Instance.pCombosPool.Contains(warSbDefaultCombo))
                    {
                        PlayerCombosPool.Instance.pCombosPool.Remove(warSbDefaultCombo);
                    }
                    PlayerPrefs.SetString("style", "WarSaber");
                    break;
                case Style.LongSaber:
                    foreach (Combos c in longSaberCombos)
                    {
                        if (!c.isExtra)
                        {
                            PlayerCombosPool.Instance.pCombosPool.Add(c);
                        }
                    }
                    if (PlayerCombosPool.Instance.pCombosPool.Contains(longSbDefaultCombo))
                    {
                        PlayerCombosPool.Instance.pCombosPool.Remove(longSbDefaultCombo);
                    }
                    PlayerPrefs.SetString("style", "LongSaber");
                    break;
                case Style.SingleSaber:
                    foreach (Combos c in singleSaberCombos)
                    {
                        if (!c.isExtra)
                        {
                            PlayerCombosPool.Instance.pCombosPool.Add(c);
                        }
                    }
                    if (PlayerCombosPool.Instance.pCombosPool.Contains(singleSbDefaultCombo))
                    {
                        PlayerCombosPool.Instance.pCombosPool.Remove(singleSbDefaultCombo);
                    }
                    PlayerPrefs.SetString("style", "SingleSaber");
                    break;
                // Common pools all three styles plus the common list; only the default the player
                // owns (defaultPlayer's, which the battle sets) is removed.
                case Style.Common:
                    foreach (Combos c in warSaberCombos)
                    {
                        if (!c.isExtra)
                        {
                            PlayerCombosPool.Instance.pCombosPool.Add(c);
                        }
                    }
                    foreach (Combos c in longSaberCombos)
                    {
                        if (!c.isExtra)
                        {
                            PlayerCombosPool.Instance.pCombosPool.Add(c);
                        }
                    }
                    foreach (Combos c in singleSaberCombos)
                    {
                        if (!c.isExtra)
                        {
                            PlayerCombosPool.Instance.pCombosPool.Add(c);
                        }
                    }
                    foreach (Combos c in commonCombos)
                    {
                        if (!c.isExtra)
                        {
                            PlayerCombosPool.Instance.pCombosPool.Add(c);
                        }
                    }
                    // defaultPlayer.combos must hold at least one entry here, which Accept or the
                    // all-combos button provides.
                    if (PlayerCombosPool.Instance.pCombosPool.Contains(defaultPlayer.combos[0]))
                    {
                        PlayerCombosPool.Instance.pCombosPool.Remove(defaultPlayer.combos[0]);
                    }
                    PlayerPrefs.SetString("style", "Common");
                    break;
            }
            // Runs for every style but Common, whose case has added the common combos already.
            foreach (Combos c in commonCombos)
            {
                if(!c.isExtra && styleSelected != Style.Common)
                {
                    PlayerCombosPool.Instance.pCombosPool.Add(c);
                }
            }
            PlayerCombosPool.Instance.style = styleSelected;

            // Destroying the object ends this singleton, so any call that needs its state, such as
            // SetStyleForSavePool, has to come before this.
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Makes the same selection as SetStyle but writes it into the pool and style field of
    /// textureConfigure.saveBasic. It leaves PlayerPrefs alone and keeps this object alive.
    /// </summary>
    public void SetStyleForSavePool()
    {
        if (styleSelected != Style.NONE)
        {
            textureConfigure.saveBasic.pCombosPool.Clear();

            switch (styleSelected)
            {
                case Style.WarSaber:
                    foreach (Combos c in warSaberCombos)
                    {
                        if (!c.isExtra)
                        {
                            textureConfigure.saveBasic.pCombosPool.Add(c);
                        }
                    }
                    if (textureConfigure.saveBasic.pCombosPool.Contains(warSbDefaultCombo))
                    {
                        textureConfigure.saveBasic.pCombosPool.Remove(warSbDefaultCombo);
                    }
                    break;
                case Style.LongSaber:
                    foreach (Combos c in longSaberCombos)
                    {
                        if (!c.isExtra)
                        {
                            textureConfigure.saveBasic.pCombosPool.Add(c);
                        }
                    }
                    if (textureConfigure.saveBasic.pCombosPool.Contains(longSbDefaultCombo))
                    {
                        textureConfigure.saveBasic.pCombosPool.Remove(longSbDefaultCombo);
                    }
                    break;
                case Style.SingleSaber:
                    foreach (Combos c in singleSaberCombos)
                    {
                        if (!c.isExtra)
                        {
                            textureConfigure.saveBasic.pCombosPool.Add(c);
                        }
                    }
                    if (textureConfigure.saveBasic.pCombosPool.Contains(singleSbDefaultCombo))
                    {
                        textureConfigure.saveBasic.pCombosPool.Remove(singleSbDefaultCombo);
                    }
                    break;
                case Style.Common:
                    foreach (Combos c in warSaberCombos)
                    {
                        if (!c.isExtra)
                        {
                            textureConfigure.saveBasic.pCombosPool.Add(c);
                        }
                    }
                    foreach (Combos c in longSaberCombos)
                    {
                        if (!c.isExtra)
                        {
                            textureConfigure.saveBasic.pCombosPool.Add(c);
                        }
                    }
                    foreach (Combos c in singleSaberCombos)
                    {
                        if (!c.isExtra)
                        {
                            textureConfigure.saveBasic.pCombosPool.Add(c);
                        }
                    }
                    foreach (Combos c in commonCombos)
                    {
                        if (!c.isExtra)
                        {
                            textureConfigure.saveBasic.pCombosPool.Add(c);
                        }
                    }
                    // As in SetStyle, this needs defaultPlayer to hold a chosen combo already.
                    if (textureConfigure.saveBasic.pCombosPool.Contains(defaultPlayer.combos[0]))
                    {
                        textureConfigure.saveBasic.pCombosPool.Remove(defaultPlayer.combos[0]);
                    }
                    break;
            }
            foreach (Combos c in commonCombos)
            {
                if (!c.isExtra && styleSelected != Style.Common)
                {
                    textureConfigure.saveBasic.pCombosPool.Add(c);
                }
            }
            textureConfigure.saveBasic.style = styleSelected;
        }
    }
}
