/*
 * Groups the message definitions of the CONVERSATIONS category into named conversations and plays
 * one on request. reloadContent buckets every definition by its "group" field, keeps each bucket
 * ordered by sku, and turns each bucket into a Conversation of sentences. Play starts the chosen
 * Conversation and shows it in the tutorial dialog. The singleton is created lazily and its
 * constructor loads content at once, so the definitions must already be available when Instance is
 * first read.
 */
using System.Collections.Generic;
using UnityEngine;


public class ConversationManager : IContentManager
{
    private static ConversationManager sInstance;
    public static ConversationManager Instance
    {
        get
        {
            // The first read of Instance constructs the manager, which runs reloadContent, and
            // then registers it with SingletonManager; later reads return the same object.
            if (sInstance == null)
            {
                sInstance = new ConversationManager();
                SingletonManager.Instance.addSingleton(sInstance);
            }
            return sInstance;
        }
    }

    /// <summary>
    /// Keyed by group name. Each reloadContent call rebuilds it from scratch.
    /// </summary>
    Dictionary<string, Conversation> _conversations = new Dictionary<string, Conversation>();

    public ConversationManager()
    {
        reloadContent();
    }

    public override void reloadContent()
    {
        _conversations.Clear();
        Dictionary<string, DefinitionNode> conversationDefinitions = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_CONVERSATIONS);

        Dictionary<string, List<DefinitionNode>> conversationMessages = new Dictionary<string, List<DefinitionNode>>();
        foreach (DefinitionNode conversationMessage in conversationDefinitions.Values)
        {
            string group = conversationMessage.Get("group");
            if (!conversationMessages.ContainsKey(group))
            {
                conversationMessages.Add(group, new List<DefinitionNode>());
            }

            // This is an insertion-sort step that keeps each group in ascending sku order.
            // Example: with "a" and "c" already in the group, inserting "b" compares with "c"
            // (greater, so i drops to 1), then with "a" (smaller, so the walk stops), and inserts
            // at index 1. An equal sku also stops the walk, so a duplicate goes after the existing
            // ones.
            int i = conversationMessages[group].Count;
            int comp = 1;
            while (i > 0 && comp > 0)
            {
                comp = string.Compare(conversationMessages[group][i - 1].sku, conversationMessage.sku);
                if (comp > 0)
                {
                    i--;
                }
            }
            conversationMessages[group].Insert(i, conversationMessage);
        }

        foreach (string conversationGroup in conversationMessages.Keys)
        {
            Conversation conversation = new Conversation();
            _conversations.Add(conversationGroup, conversation);
            foreach (DefinitionNode messageDefinition in conversationMessages[conversationGroup])
            {
                string speaker = messageDefinition.Get("speaker");
                string other = messageDefinition.Get("otherSpeaker");
                // An empty otherSpeaker becomes null, so AddSentence receives null, never an empty
                // string, when there is no second speaker.
                if (string.IsNullOrEmpty(other))
                {
                    other = null;
                }
                Sentence.ePosition position = GetPositionFromString(messageDefinition.Get("position"));
                string message = messageDefinition.Get("tid");
                conversation.AddSentence(speaker, message, position, other);
            }
        }
    }

    public bool Exists(string group)
    {
        return _conversations.ContainsKey(group);
    }

    public void Play(string group)
    {
        // An unknown group is ignored: no conversation starts and no dialog is shown.
        if (Exists(group))
        {
            _conversations[group].Start();
            UIManager.Instance.addElementToLayer(TutorialFactory.MessageObject, UIManager.eUILayer.E_TUTORIAL_UI, false);
            TutorialFactory.MessageObject.GetComponent<TutorialDialog>().reset(_conversations[group], !ScreenManager.Instance.exists("UI"));
        }
    }

    private Sentence.ePosition GetPositionFromString(string position)
    {
        if (!string.IsNullOrEmpty(position))
        {
            if (position.Equals("left"))
            {
                return Sentence.ePosition.LEFT;
            }
            else if (position.Equals("right"))
            {
                return Sentence.ePosition.RIGHT;
            }
        }
        // Only the exact, case-sensitive strings "left" and "right" pick a side. Anything else,
        // including null or empty, falls through to ANY.
        return Sentence.ePosition.ANY;
    }
}
