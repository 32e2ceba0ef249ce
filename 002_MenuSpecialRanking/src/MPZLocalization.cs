/*
 * On Start, fills the UILabel on the same object with the MessageData text for the set category
 * and ID, formatting it with placeholders when any exist.
 */
using Gallerex.Sdk.Manager.Data;
using UnityEngine;

public class MPZLocalization : MonoBehaviour
{
    [HideInInspector]
    [SerializeField]
    string messageCategory;

    /// <summary>
    /// テキストカテゴリプロパティ
    /// </summary>
    public string MessageCategory
    {
        set { messageCategory = value; }
        get { return messageCategory; }
    }

    [SerializeField]
    [HideInInspector]
    string messageId;

    /// <summary>
    /// テキストIDプロパティ
    /// </summary>
    public string MessageId
    {
        set { messageId = value; }
        get { return messageId; }
    }

    [SerializeField]
    private string[] placeHolders;

    // Use this for initialization
    void Start ()
    {
        // If either key is empty, the label keeps its existing text.
        if (string.IsNullOrEmpty(MessageCategory))
        {
            return;
        }
        if (string.IsNullOrEmpty(MessageId))
        {
            return;
        }

        UILabel mUILabel = this.gameObject.GetComponent<UILabel> ();
        if (placeHolders == null || placeHolders.Length <= 0)
        {
            mUILabel.text = MessageData.Instance.Get (MessageCategory, MessageId);
        } else
        {
            // Example: a message "Rank {0}" with placeholder "3" becomes "Rank 3".
            mUILabel.text = string.Format(MessageData.Instance.Get(MessageCategory, MessageId), placeHolders);
        }
    }

    // Update is called once per frame
    void Update ()
    {
    }
}
