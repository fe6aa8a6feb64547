/*
 * Holds prefab and texture references for a Resources prefab named PrefabsCache and exposes a
 * single instance of it. The first access to instance loads that prefab and instantiates it. Awake
 * registers the copy and keeps it across scene loads, destroying any later duplicate.
 * getActiveBusTexture returns the selected bus's default texture, or a skin texture loaded from
 * Resources when that party has skins and a skin is selected.
 */
using UnityEngine;



public class PrefabsCache : MonoBehaviour
{
    static PrefabsCache m_instance;

    public static PrefabsCache instance
    {
        get
        {
            return load();
        }
    }
    public Texture2D[] busTextures;
    public Sprite[] partyLogoSprites;
    public Sprite[] partyCreatorIcons;
    public Sprite[] partyCreatorShapes;
    public Texture2D[] partyFlags;

    public SceneTransition sceneTransitionPrefab;
    public ActivityIndicator activityIndicatorPrefab;
    public GameOver gameOverPrefab;
    public LeaderSelect leaderSelectPrefab;
    public SettingsMenu settingsMenuPrefab;
    public MessageDialog messageDialogPrefab;
    public EventsDialog eventsDialogPrefabs;
    public SongSelector songSelectorPrefab;
    public SettingsDialog settingsDialogPrefab;
    public StoreDialog storeDialogPrefab;
    public Result2023Dialog result2023DialogPrefab;
    public BuildingSelector buildingSelectorPrefab;
    public PracticeDialog practiceDialogPrefab;
    public BalanceDialog balanceDialogPrefab;
    public NewsPaperDialog newsPaperDialogPrefab;
    public LeaderboardDialog leaderboardDialogPrefab;
    public OffersDialog offersDialogPrefab;
    public RemoveAdsDialog removeAdsDialogPrefab;
   

    public static PrefabsCache load()
    {
        if (!m_instance)
        {
            GameObject g = Instantiate((GameObject)Resources.Load("PrefabsCache", typeof(GameObject)));
            g.name = "PrefabsCache";
            m_instance = g.GetComponent<PrefabsCache>();

        }
        return m_instance;

    }


    public Texture2D getActiveBusTexture()
    {
        // Common.selectedSkin counts skins from 1, and 0 means the default texture. For example,
        // selectedSkin 2 loads "bus_skins/" plus the entry at index 1 of the party's skins list.
        if (Data.parties.list[Common.selectedBus].HasField("skins") && Common.selectedSkin > 0)
        {
            Debug.Log("yeni sikin " + Common.selectedSkin);

            Texture2D _bustexture = (Texture2D)Resources.Load("bus_skins/" + Data.parties.list[Common.selectedBus]["skins"].list[Common.selectedSkin - 1].str, typeof(Texture2D));
            return _bustexture;

        }

        // Without a skin, busTextures is read with the same selectedBus index that is used for
        // Data.parties.list.
        return busTextures[Common.selectedBus];

    }
    private void Awake()
    {
        // A duplicate created later, such as a second load after the first copy is destroyed,
        // removes itself here.
        if (m_instance == null)
        {
            m_instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
