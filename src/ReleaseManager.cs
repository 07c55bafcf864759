/*
 * Gives store links for the store chosen in the inspector. The enum value of store is used
 * directly as an index into a fixed link array, so the enum order must match the array order.
 * Awake keeps the first instance in the static field and destroys later copies.
 */
using UnityEngine;

public class ReleaseManager : MonoBehaviour
{
    public AppStore store;

    public static ReleaseManager instance = null;

    //ссылки на андроид/ios/амазон/мизучи
    static string[] marketLinks = { "market://details?id=com.example.aqueducts",
        "https://itunes.apple.com/us/app/idAPP_ID", "https://www.amazon.com/gp/product/PRODUCT_ID",
        "http://app.mi.com/details?id=com.example.aqueducts" };

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(this);
    }

    public string GetAppLink()
    {
        // The cast store value must be a valid index from 0 to 3, or the lookup throws.
        return marketLinks[(int)store];
    }

    /// <summary>
    /// Ссылки для рейтинга приложения. для конкретного магазина будет первая по порядку, которая система определяет как свою
    /// </summary>
    public string GetAppLinks()
    {
        // Links are joined with single spaces, with the selected store's link first. A store value
        // that no case handles returns an empty string.
        string str = string.Empty;
        switch (store)
        {
            case AppStore.GooglePlay:
                str += marketLinks[(int)AppStore.GooglePlay] + " " + marketLinks[(int)AppStore.iTunesAppStore];
                break;
            case AppStore.iTunesAppStore:
                str += marketLinks[(int)AppStore.iTunesAppStore] + " " + marketLinks[(int)AppStore.GooglePlay];
                break;
            case AppStore.Amazon:
                str += marketLinks[(int)AppStore.Amazon] + " " + marketLinks[(int)AppStore.GooglePlay] + " " + marketLinks[(int)AppStore.iTunesAppStore];
                break;
            case AppStore.MiMarket:
                str += marketLinks[(int)AppStore.MiMarket] + " " + marketLinks[(int)AppStore.GooglePlay] + " " + marketLinks[(int)AppStore.iTunesAppStore];
                break;
        }
        return str;
    }
}
