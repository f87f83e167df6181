/*
 * Builds the sound picker for the sound effect panel and binds it to the timeline event being
 * edited. Initialise fills the picker once: first model sounds from the current model's Audio
 * folder when a model is loaded, then common sounds from the project's spell sound folder. Each
 * group gets its own separator, and each file is registered with GameAudioManager before being
 * listed. Picking an item stores its name, its separator and a model-or-common flag in the event's
 * JSON, plays the sound, serialises the JSON into the actions data and saves. PrepareAEEffect
 * clears a stored sound that the picker no longer lists.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using SimpleJSON;

public class AEEffectSoundUILogic : IAEEffectUILogic
{

    private AEEffectSoundUILogic.SoundSelectedListener m_kSoundSelectedListener;
    private AEComboPicker m_kSoundSelectedComboPicker;

    public AEEffectSoundUILogic()
    {

    }

    public override void PrepareAEEffect()
    {
        Initialise();

        // When SoundSelected is missing, both keys are reset so the name and separator stay
        // paired.
        if(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SoundSelected"] == null)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SoundSelected"] = string.Empty;
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SoundSelectedSeparator"] = string.Empty;
        }

        // A stored sound is shown only if the picker still lists it. Otherwise both keys are
        // cleared below.
        if(m_kSoundSelectedComboPicker.GetItemExists(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SoundSelected"]))
        {
            m_kSoundSelectedComboPicker.SetCurrentSelected(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SoundSelected"], AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SoundSelectedSeparator"]);
        }
        else
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SoundSelected"] = string.Empty;
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SoundSelectedSeparator"] = string.Empty;
        }

        // Serialising after the defaults and any clearing means opening the panel saves a
        // consistent pair of keys.
        AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
        AEEditorManager.SharedInstance.SaveActionsData(false);
    }

    public void Initialise()
    {
        // The null check makes the directory scans and AddAudioClip registrations happen only once
        // per panel.
        if(m_kSoundSelectedComboPicker == null)
        {
            Transform kComboPickerTransform = transform.Find("Panel/SoundComboPicker");
            m_kSoundSelectedComboPicker = kComboPickerTransform.GetComponent<AEComboPicker>();

            m_kSoundSelectedListener = new SoundSelectedListener(m_kSoundSelectedComboPicker);

            m_kSoundSelectedComboPicker.Initialise();
            m_kSoundSelectedComboPicker.SetListener(m_kSoundSelectedListener);

            // Model sounds are looked for only while a model is being edited.
            if(AEEditorManager.SharedInstance.m_kCurrentlyEditingModel != null)
            {
                // The folder is resolved relative to the directory above Application.dataPath,
                // joined with the model's assets path and "Audio".
                DirectoryInfo pModelAudioDirInfo = new DirectoryInfo(Path.Combine(Application.dataPath + "/../", AEEditorManager.SharedInstance.m_kCurrentlyEditingModelAssetsPath + "/Audio"));

                if(pModelAudioDirInfo.Exists)
                {
                    FileInfo[] pModelWavePathsFiles = pModelAudioDirInfo.GetFiles("*.wav");
                    FileInfo[] pModelMp3PathsFiles = pModelAudioDirInfo.GetFiles("*.mp3");
                    FileInfo[] pModelOggPathsFiles = pModelAudioDirInfo.GetFiles("*.ogg");

                    // Concat keeps the order: all .wav files, then .mp3, then .ogg, each group in
                    // the order GetFiles returned it.
                    pModelWavePathsFiles = pModelWavePathsFiles.Concat(pModelMp3PathsFiles).Concat(pModelOggPathsFiles).ToArray();


                    if(pModelWavePathsFiles.Length > 0)
                    {
                        // A separator is added only when at least one model sound was found.
                        m_kSoundSelectedComboPicker.AddItemSeparator("Model Sounds");

                        for(int i = 0; i < pModelWavePathsFiles.Length; i++)
                        {
                            string szAudioItemPath = Path.Combine(AEEditorManager.SharedInstance.m_kCurrentlyEditingModelAssetsPath, "Audio/" + pModelWavePathsFiles[i].Name);

                            szAudioItemPath = szAudioItemPath.Substring(17);

                            // Cutting at the last dot strips only the extension, so
                            // "fire.blast.wav" gives "fire.blast". The search pattern ensures
                            // there is a dot.
                            int iIdxExt = szAudioItemPath.LastIndexOf(".");
                            szAudioItemPath = szAudioItemPath.Substring(0, iIdxExt);

                            // The same extension-free string is registered with GameAudioManager
                            // and used as the item name, and onPressedItem later passes that name
                            // to PlaySound.
                            GameAudioManager.SharedInstance.AddAudioClip(szAudioItemPath);

                            m_kSoundSelectedComboPicker.AddItem(szAudioItemPath, string.Empty, false, null);
                        }

                        // Records the picker count after the model group, so onPressedItem treats
                        // indices below it as model sounds.
                        m_kSoundSelectedListener.SetMaxModelSoundsIndex(m_kSoundSelectedComboPicker.GetCount());
                    }
                }
            }

            // Common sounds come from Resources/Audio/Sounds/Spells under Application.dataPath, as
            // .wav then .mp3.
            DirectoryInfo kAudioSpellsDirInfo = new DirectoryInfo(Application.dataPath + "/Resources/Audio/Sounds/Spells");

            if (kAudioSpellsDirInfo.Exists)
            {
                FileInfo[] pWaveAudioPathsFiles = kAudioSpellsDirInfo.GetFiles("*.wav");
                FileInfo[] pMp3AudioPathFiles = kAudioSpellsDirInfo.GetFiles("*.mp3");

                pWaveAudioPathsFiles = pWaveAudioPathsFiles.Concat(pMp3AudioPathFiles).ToArray();

                if (pWaveAudioPathsFiles.Length > 0)
                {
                    m_kSoundSelectedComboPicker.AddItemSeparator("Common Sounds");

                    for (int i = 0; i < pWaveAudioPathsFiles.Length; i++)
                    {
                        // The item path is relative to Resources, so "boom.mp3" becomes
                        // "Audio/Sounds/Spells/boom" after the extension is cut.
                        string szAudioItemPath = "Audio/Sounds/Spells/" + pWaveAudioPathsFiles[i].Name;

                        int iIdxExt = szAudioItemPath.LastIndexOf(".");
                        szAudioItemPath = szAudioItemPath.Substring(0, iIdxExt);

                        GameAudioManager.SharedInstance.AddAudioClip(szAudioItemPath);

                        m_kSoundSelectedComboPicker.AddItem(szAudioItemPath, string.Empty, false, null);
                    }

                    m_kSoundSelectedListener.SetMaxModelSoundsIndex(m_kSoundSelectedComboPicker.GetCount());
                }
            }
        }
    }

    void Awake()
    {
        Initialise();
    }

    void Update()
    {

    }

    private class SoundSelectedListener : AEComboPicker.ComboPickerListener
    {
        private AEComboPicker m_kComboPicker;

        /// <summary>
        /// Stays -1 until set. While it is -1, every pick is marked as not coming from the model.
        /// </summary>
        private int m_iMaxModelSoundsIndex;

        public SoundSelectedListener(AEComboPicker kComboPicker)
        {
            m_kComboPicker = kComboPicker;

            m_iMaxModelSoundsIndex = -1;
        }

        public void SetMaxModelSoundsIndex(int iIdx)
        {
            m_iMaxModelSoundsIndex = iIdx;
        }

        public override void onPressedItem(int iItemIdx)
        {
            AEComboPicker.ComboPickerItem kItem = m_kComboPicker.GetItemAtIdx(iItemIdx);

            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SoundSelected"] = kItem.m_strItemName;
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SoundSelectedSeparator"] = kItem.m_strItemSeparator;

            // With the boundary at 4, index 2 sets SoundFromModel to "true" and index 4 sets it to
            // "false". Both branches play the sound the same way.
            if (m_iMaxModelSoundsIndex != -1 && iItemIdx < m_iMaxModelSoundsIndex)
            {
                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SoundFromModel"] = "true";

                GameAudioManager.SharedInstance.PlaySound(kItem.m_strItemName, false, 0f);
            }
            else
            {
                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SoundFromModel"] = "false";

                GameAudioManager.SharedInstance.PlaySound(kItem.m_strItemName, false, 0f);
            }
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
            AEEditorManager.SharedInstance.SaveActionsData(false);

            // The event's visuals are refreshed after the save so they reflect the newly picked
            // sound.
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.UpdateVisuals(true);
        }
    }
}
