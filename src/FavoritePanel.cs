using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A pooled entry of the favorites list. Tapping it asks the server for its question and hands the
/// answer to the dashboard; the "No favorites!" entry has no key and asks nothing.
/// </summary>
public class FavoritePanel : PoolObject
{
    public Text titleText;

    string primaryKey;

    public void Setup(string title, string primaryKey)
    {
        this.primaryKey = primaryKey;
        titleText.text = title;
    }

    public void Click_Open()
    {
        if (string.IsNullOrEmpty(primaryKey))
        {
            return;
        }

        Singleton<ClientManager>.Instance.GetQuestion(primaryKey, Singleton<Common>.Instance.dashboard.OnGetQuestionComplete);
    }
}
