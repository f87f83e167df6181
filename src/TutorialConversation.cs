/*
 * Holds a tutorial conversation as an ordered list of sentences with a cursor, plus a speaker
 * cache that every conversation shares. AddSentence fills the list, and the first time a speaker
 * ID appears it loads that speaker's name key and portrait sprite from the tutorial interlocutor
 * definitions. The dialog then reads the current sentence and looks its speaker up by ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Conversation
{
    /// <summary>
    /// Static, so speakers loaded for one conversation stay available to all later ones. The first
    /// definition loaded for an ID is kept unless AddSpeaker overwrites it.
    /// </summary>
    private static Dictionary<string,Speaker> _speakers = new Dictionary<string, Speaker>();

    private List<Sentence> _sentences;
    private int _currentSentence;
    public string _id;

    public Conversation()
    {
        _sentences = new List<Sentence>();
    }

    public void Start()
    {
        _currentSentence = 0;
    }

    /// <summary>
    /// Moves the cursor first, then reads it: with three sentences and the cursor at 2, Next moves
    /// it to 3, returns null, and IsDone becomes true.
    /// </summary>
    public Sentence Next()
    {
        _currentSentence++;
        if (!IsDone())
        {
            return _sentences[_currentSentence];
        }
        return null;
    }

    /// <summary>
    /// An empty conversation is done from the start, since the cursor begins at 0.
    /// </summary>
    public bool IsDone()
    {
        return _currentSentence >= _sentences.Count;
    }

    public Sentence AddSentence(string speakerId, string text, Sentence.ePosition speakerPos = Sentence.ePosition.ANY, string otherSpeaker = null)
    {
        // A null or empty speaker ID adds a narrator line with no speaker entry, and the dialog
        // then shows no name or portrait for it.
        if (!string.IsNullOrEmpty(speakerId) && !_speakers.ContainsKey(speakerId))
        {
            Speaker s = new Speaker();

            DefinitionNode node = DefinitionsManager.SharedInstance.GetDefinition(ContentManager.CATEGORY_TUTORIAL_INTERLOCUTORS, speakerId);
            s._id = speakerId;
            s._name = node.Get("tid");
            if (!string.IsNullOrEmpty(node.Get("prefab")))
            {
                s._picture = Resources.Load<Sprite>(node.Get("prefab"));
            }
            _speakers.Add(speakerId, s);
        }
        Sentence sent = new Sentence();
        sent._speaker = speakerId;
        sent._text = text;
        sent._position = speakerPos;
        sent._otherSpeaker = otherSpeaker;

        _sentences.Add(sent);

        return sent;
    }

    public bool HasNext()
    {
        return _currentSentence < _sentences.Count - 1;
    }

    public Sentence GetSentence()
    {
        if (_currentSentence >= 0 && _currentSentence < _sentences.Count)
        {
            return _sentences[_currentSentence];
        }
        return null;
    }

    public static void AddSpeaker(Speaker s)
    {
        _speakers[s._id] = s;
    }

    public static Speaker GetSpeakerById(string id)
    {
        Speaker speaker = null;
        _speakers.TryGetValue(id, out speaker);
        return speaker;
    }

    public System.Collections.ICollection GetSpeakers()
    {
        return _speakers.Values;
    }

    public string GetId()
    {
        return _id;
    } 
}

public class Sentence
{
    public enum ePosition
    {
        ANY,
        LEFT,
        RIGHT
    }

    public Sentence()
    {
    }

    public string _speaker;
    public string _text;
    public ePosition _position;
    public string _otherSpeaker;
}

public class Speaker
{
    public string _name;
    public string _id;
    public Sprite _picture;
}
