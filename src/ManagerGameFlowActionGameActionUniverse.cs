/*
 * Loads the player's saved state from the server on a blocking request and pushes each section of
 * the reply into the matching manager. __process reads creatures, buildings, runes, the random
 * seed, tutorial progress, missions, dungeon levels, profile items and currencies, avatar, name
 * and PvP data. Except for tutorial progress, each section is loaded only when its key is present.
 * The profile is parsed before the avatar because it supplies level and XP, and missions are
 * checked last, after everything else is loaded.
 */
using UnityEngine;
using SimpleJSON;

public class ManagerGameFlowActionGameActionUniverse : ManagerGameFlowActionGameAction
{
    public ManagerGameFlowActionGameActionUniverse()
    {
        __sendAction();
    }

    public override string Status
    {
        get
        {
            return "Getting action (get universe)";
        }
    }

    public override string Progress
    {
        get
        {
            return string.Empty;
        }
    }

    public override IManagerGameFlowAction.eActionType Type
    {
        get
        {
            return eActionType.E_UNIVERSE;
        }
    }

    public override string ActionName
    {
        get
        {
            return "universe";
        }
    }

    public override bool SendNow
    {
        get
        {
            return true;
        }
    }
    public override bool Block
    {
        get
        {
            return true;
        }
    }

    protected override void __replyToGameAction()
    {
    }

    protected override void __applyAction()
    {
    }

    protected override bool __check(string _response)
    {
        return true;
    }

    protected override void __process(string _response)
    {
        JSONNode _data = JSON.Parse(_response);

        if (_data["creatures"] != null)
        {
            CreatureManager.Instance.loadPersistence(_data["creatures"]);
        }

        if(_data["buildings"] != null)
        {
            PlayerProfile.Instance.setFillingBuildings(_data["buildings"]);
        }

        if (_data["runes"] != null)
        {
            RuneManager.Instance.loadPersistence(_data["runes"]);
        }

        if (_data["seed"] != null)
        {
            // ToString keeps the JSON quotes, so they are stripped before long.Parse. For example,
            // "\"123\"" seeds RandomMD5 with 123.
            RandomMD5.getInstanceWithSeed(long.Parse(_data["seed"].ToString().Replace("\"", string.Empty)));
        }

        if (_data["tutorial"] != null)
        {
            // Each tutorial entry is cast to a string, and all of them are passed as one array.
            int _count = _data["tutorial"].AsArray.Count;
            string[] _tutorialArray = new string[_count];
            for (int i = 0; i < _count; ++i)
            {
                _tutorialArray[i] = (string)_data["tutorial"].AsArray[i];
            }
            TutorialManager.Instance.loadPersistence(_tutorialArray);
        }
        else
        {
            // With no tutorial key, TutorialManager.loadPersistence still runs, with an empty
            // array.
            TutorialManager.Instance.loadPersistence(new string[0]);
        }

        //load missions / achievements
        if (_data["dailyMissions"] != null && _data["achievements"] != null)
        {
            // Both keys are required: if either is missing, neither is loaded.
            MissionsManager.Instance.loadPersistence(_data["dailyMissions"], _data["achievements"]);
        }
        
        //load levels
        if (_data["pve"] != null)
        {
            JSONNode _levels = _data["pve"];

            // Each dungeon field is optional and is loaded independently of the others.
            if (_levels["lastDungeonDifficultyLevel"] != null)
            {
                LevelManager.Instance.setLastPlayed(_levels["lastDungeonDifficultyLevel"]);
            }

            if (_levels["dungeonsDifficultyLevels"] != null)
            {
                LevelManager.Instance.loadPersistence(_levels["dungeonsDifficultyLevels"]);
            }
            if (_levels["specialDungeonsLevels"] != null)
            {
                SpecialDungeonManager.Instance.loadPersistence(_levels["specialDungeonsLevels"]);
            }
        }

        // If the profile, or its xp or level, is missing, the avatar gets these defaults: level 1
        // and 0 XP.
        float _playerXP = 0f;
        int _playerLvl = 1;

        if (_data["profile"] != null)
        {
            JSONNode _profile = _data["profile"];
            if (_profile != null)
            {
                // Evolve items and books load only together.
                if (_profile["evolveItems"] != null && _profile["books"] != null)
                {
                    EvolveItemsManager.Instance.loadPersistence(_profile["evolveItems"], _profile["books"]);
                }

                if (_profile["potions"] != null)
                {
                    PotionsManager.Instance.loadPersistence(_profile["potions"]);
                }

                //load XP
                if (_profile["xp"] != null)
                {
                    _playerXP = _profile["xp"].AsFloat;
                }

                //load playerlvl
                if (_profile["level"] != null)
                {
                    _playerLvl = _profile["level"].AsInt;
                }

                // setCurrencies is called with the whole profile node whenever a profile is
                // present.
                PlayerProfile.Instance.setCurrencies(_profile);

                if (_profile["freebies"] != null)
                {
                    FreebiesManager.Instance.loadPersistence(_profile["freebies"]);
                }

                if (_profile["gatchas"] != null && _profile["gatchaCreatureParts"] != null)
                {
                    GatchaManager.Instance.loadPersistence(_profile["gatchas"], _profile["gatchaCreatureParts"]);
                }

                //load IAPs pack

                ShopManager.Instance.loadPersistence(_data["limitedPurchasesGrantedAt"]);
            }
        }

        if(_data["avatar"] != null)
        {
            // The avatar load uses the level and XP gathered from the profile above.
            AvatarManager.Instance.loadAvatar(_data["avatar"], _playerLvl, _playerXP);
        }

        if(_data["name"] != null)
        {
            // The string cast yields the value without quotes, unlike the ToString used for the
            // seed.
            AvatarManager.Instance.Name = (string)_data["name"];
        }

        if (_data["pvpData"] != null)
        {
            PVPManager.Instance.loadPersistence(_data["pvpData"]);
        }

        // Check missions at the beginning of the game
        MissionsManager.Instance.checkMissions();
    }

    public override void onFinish()
    {
    }

    public override JSONClass getData()
    {
        return null;
    }
}
