/*
 * Turns credits definitions into an ordered list of display cells. Each cell is a title, subtitle,
 * text line or spacer, with a flag saying whether its text needs localization. One lazily created
 * instance loads the list on construction and rebuilds it on reloadContent. Callers walk the list
 * with CountCells and getCellAt.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

public class GameCreditsManager : IContentManager
{
    //--------------------------------------------------------
    public class TCell
    {
        public enum eCellType { E_TITLE, E_SUBTITLE, E_TEXT, E_SPACE };
        private TCell() { }
        public TCell(eCellType _cellType, bool _localize, string _text)
        {
            mCellType = _cellType;
            mLocalize = _localize;
            mText = _text;
        }

        /// <summary>
        /// These initial values matter only for the private parameterless constructor; the public
        /// constructor overwrites them.
        /// </summary>
        private eCellType mCellType = eCellType.E_TEXT;
        public eCellType Type { get { return mCellType; } }
        
        private string mText = string.Empty;
        public string Text { get { return mText; } }

        private bool mLocalize;
        public bool NeedsLocalization { get { return mLocalize; } }
    }

    //--------------------------------------------------------
    private static GameCreditsManager sInstance;
    private List<TCell> mCells;

    //--------------------------------------------------------
    public int CountCells { get { return mCells != null ? mCells.Count : 0; } }

    //--------------------------------------------------------
    private GameCreditsManager()
    {
        reloadContent();
    }

    //--------------------------------------------------------
    public static GameCreditsManager Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new GameCreditsManager();
                SingletonManager.Instance.addSingleton(sInstance);
            }

            return sInstance;
        }
    }

    //--------------------------------------------------------
    public override void reloadContent()
    {
		// A fresh list is built on each reload, and cell order follows the enumeration order of
		// the definitions dictionary.
		mCells = new List<TCell>();

		Dictionary<string, DefinitionNode> lDefs = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_GAME_CREDITS);
		
		if(lDefs != null)
		{
			foreach(KeyValuePair<string, DefinitionNode> def in lDefs)
			{
                // Both type and needsLocalization must be present. Text is not required, yet it is
                // read for every accepted cell, spacers included.
                if (def.Value.Has("type")
                && def.Value.Has("needsLocalization"))
				{
                    // The initial E_TEXT is always replaced unless the definition is skipped: an
                    // unrecognised type string reaches continue and produces no cell.
                    TCell.eCellType lType = TCell.eCellType.E_TEXT;

                    string lDefType = def.Value.Get("type");

                    if (lDefType == "title")
                    {
                        lType = TCell.eCellType.E_TITLE;
                    }
                    else if (lDefType == "subtitle")
                    {
                        lType = TCell.eCellType.E_SUBTITLE;
                    }
                    else if (lDefType == "text")
                    {
                        lType = TCell.eCellType.E_TEXT;
                    }
                    else if (lDefType == "space")
                    {
                        lType = TCell.eCellType.E_SPACE;
                    }
                    else
                    {
                        continue;
                    }

                    // needsLocalization is read as a bool with false passed as the fallback.
                    mCells.Add(new TCell(lType, def.Value.GetAsBool("needsLocalization", false), def.Value.Get("text")));
				}
			}
		}
    }

    //--------------------------------------------------------
    public TCell getCellAt(int _idx)
    {
        if(mCells != null)
        {
            // Indices outside 0..CountCells-1 return null, so a loop bounded by CountCells never
            // runs past the list.
            if(_idx >= 0 && _idx < mCells.Count)
            {
                return mCells[_idx];
            }
        }

        return null;
    }

}
