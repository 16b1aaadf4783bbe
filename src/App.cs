/*
 * Gives the rest of the app static access to its shared objects. UI, Store and ParseBehaviour are
 * found in the loaded scenes with FindObjectOfType on first use and cached. Each check uses
 * Unity's object truth test, so a cached object that was destroyed triggers a fresh search.
 * Options loads the AppOptions asset from Resources the same way, while UserInfo and PullList are
 * plain slots that other code fills.
 */
using UnityEngine;

public static class App
{
    static UI ui;
    static Store store;
    static ParseBehaviour parse;
    static AppOptions options;
    static ParseUserInfo userInfo;
    static PullList pullList;

    public static UI UI
    {
        get
        {
            if (!ui)
                ui = Object.FindObjectOfType<UI>();

            return ui;
        }
    }

    public static Store Store
    {
        get
        {
            if (!store)
                store = Object.FindObjectOfType<Store>();

            return store;
        }
    }

    public static ParseBehaviour Parse
    {
        get
        {
            if (!parse)
                parse = Object.FindObjectOfType<ParseBehaviour>();

            return parse;
        }
    }

    public static AppOptions Options
    {
        get
        {
            if (!options)
                options = Resources.Load<AppOptions>("AppOptions");

            return options;
        }
    }

    public static ParseUserInfo UserInfo
    {
        get { return userInfo; }
        set { userInfo = value; }
    }

    public static PullList PullList
    {
        get { return pullList; }
        set { pullList = value; }
    }
}
