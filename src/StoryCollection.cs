/*
 * Defines a story asset that holds up to seven story pieces, one per dialogue type, plus the data
 * types those pieces are built from. A StoryPiece is an ordered timeline of StoryData steps, and
 * each step is an ordered list of StoryDataCommand entries whose fields mean different things
 * depending on the command type. StoryData builds commands through its Add methods. Its
 * GetResourceList turns them into StoryResource load requests, and StoryCollection.GetBattleCastId
 * collects numeric resource ids from the battle pieces. Each of the three levels has an IsMatching
 * method, and each one calls the level below it, so two collections can be compared field by field
 * down to single commands.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// A collection of story scripts. This is the top level class for the story.
    /// </summary>
    [System.Serializable]
    public class StoryCollection : ScriptableObject
    {
        /// <summary>
        /// Title of the story. Useful for Editor.
        /// </summary>
        public string title;
        /// <summary>
        /// SkitId that this story is associated with in the master data.
        /// </summary>
        public int skitId;
        /// <summary>
        /// Stored with the asset, but IsMatching leaves it out, so two collections that differ only
        /// here still count as matching.
        /// </summary>
        public int masterStoryEpisodeId;

        /// <summary>
        /// Type of collection. This can both represent the context and the scope of the collection.
        /// </summary>
        public StoryCollectionType collectionType;

        /// <summary>
        /// StoryData before the battle.
        /// </summary>
        public StoryPiece startStory;

        /// <summary>
        /// StoryData after the battle.
        /// </summary>
        public StoryPiece endStory;

        /// <summary>
        /// StoryData played at the end of the battle.
        /// </summary>
        public StoryPiece battleEnd;

        /// <summary>
        /// StoryData played at the start of the battle.
        /// </summary>
        public StoryPiece battleStart;

        /// <summary>
        /// StoryData for battle performance.
        /// </summary>
        public StoryPiece performance;

        /// <summary>
        /// Slot for DialogueType.MapEvent; AddStoryPiece fills it and GetStoryPiece reads it, like
        /// the other slots.
        /// </summary>
        public StoryPiece mapEvent;
        /// <summary>
        /// Slot for DialogueType.Generic.
        /// </summary>
        public StoryPiece generic;

        /// <summary>
        /// Unity calls this when the asset is loaded or created, so the flag is in place before any
        /// code uses the collection.
        /// </summary>
        public void OnEnable()
        {
            // DontUnloadUnusedAsset stops Resources.UnloadUnusedAssets from freeing this asset
            // while nothing references it.
            hideFlags = HideFlags.DontUnloadUnusedAsset;
        }

        /// <summary>
        /// Clears only the seven piece slots; title, skitId, masterStoryEpisodeId and
        /// collectionType keep their values.
        /// </summary>
        public void Reset()
        {
            startStory = null;
            endStory = null;
            battleEnd = null;
            battleStart = null;
            performance = null;
            mapEvent = null;
            generic = null;
        }

        /// <summary>
        /// Stores the piece in the slot for dialogueType and replaces whatever was there. Passing
        /// null for storyData clears that slot.
        /// </summary>
        public void AddStoryPiece(StoryCommands.DialogueType dialogueType, StoryPiece storyData)
        {
            switch (dialogueType)
            {
                case StoryCommands.DialogueType.BeforeBattle:
                    startStory = storyData;
                    break;
                case StoryCommands.DialogueType.AfterBattle:
                    endStory = storyData;
                    break;
                case StoryCommands.DialogueType.InBattleEnd:
                    battleEnd = storyData;
                    break;
                case StoryCommands.DialogueType.InBattleStart:
                    battleStart = storyData;
                    break;
                case StoryCommands.DialogueType.InBattlePerformance:
                    performance = storyData;
                    break;
                case StoryCommands.DialogueType.MapEvent:
                    mapEvent = storyData;
                    break;
                case StoryCommands.DialogueType.Generic:
                    generic = storyData;
                    break;
                // None is accepted quietly and stores nothing; only values with no case here get
                // logged.
                case StoryCommands.DialogueType.None:
                    break;
                default:
                    Debug.Log("Unknown dialogue type");
                    break;
            }
        }

        /// <summary>
        /// Mirrors AddStoryPiece slot for slot. A non-null result can still have an empty timeline,
        /// so use ContainsDialogue when content matters.
        /// </summary>
        public StoryPiece GetStoryPiece(StoryCommands.DialogueType dialogueType)
        {
            switch (dialogueType)
            {
                case StoryCommands.DialogueType.BeforeBattle:
                    return startStory;
                case StoryCommands.DialogueType.AfterBattle:
                    return endStory;
                case StoryCommands.DialogueType.InBattleEnd:
                    return battleEnd;
                case StoryCommands.DialogueType.InBattleStart:
                    return battleStart;
                case StoryCommands.DialogueType.InBattlePerformance:
                    return performance;
                case StoryCommands.DialogueType.MapEvent:
                    return mapEvent;
                case StoryCommands.DialogueType.Generic:
                    return generic;
                case StoryCommands.DialogueType.None:
                    return null;
                default:
                    Debug.Log("Unknown dialogue type");
                    return null;
            }
        }

        /// <summary>
        /// Gets a list of cast id associated with the CollectionData.
        /// </summary>
        /// <returns>The cast id list.</returns>
        public List<int> GetBattleCastId()
        {
            // Only the InBattleStart and InBattlePerformance pieces count as battle pieces here,
            // in that order. The battleEnd slot is not read.
            List<StoryPiece> storyPieceList = new List<StoryPiece>();
            // ContainsDialogue has already rejected null or empty pieces, so the loops below never
            // index an empty timeline.
            if (ContainsDialogue(StoryCommands.DialogueType.InBattleStart))
            {
                storyPieceList.Add(GetStoryPiece(StoryCommands.DialogueType.InBattleStart));
            }

            if (ContainsDialogue(StoryCommands.DialogueType.InBattlePerformance))
            {
                storyPieceList.Add(GetStoryPiece(StoryCommands.DialogueType.InBattlePerformance));
            }

            // Duplicates are kept and nothing is deduplicated. For example, if two steps each have
            // a command with resourceId "12" and one has "None", the result is [12, 12].
            List<int> castIdList = new List<int>();
            for (int i = 0; i < storyPieceList.Count;++i)
            {
                for (int j = 0; j < storyPieceList[i].timeline.Count; ++j)
                {
                    // Only resource ids that parse as int make it in, so dialogue shape names and
                    // "None" drop out. A ResumePerformer command contributes 0.
                    List<int> cast = storyPieceList[i].timeline[j].GetResourceIdList();
                    castIdList.AddRange(cast);
                }
            }

            return castIdList;
        }

        /// <summary>
        /// A slot counts as having dialogue only if it is non-null and its timeline has at least
        /// one step. The check reads timeline.Count, so a non-null piece must carry a non-null
        /// timeline.
        /// </summary>
        public bool ContainsDialogue(StoryCommands.DialogueType dialogueType)
        {
            switch (dialogueType)
            {
            case StoryCommands.DialogueType.BeforeBattle:
                return (startStory != null && startStory.timeline.Count > 0);
            case StoryCommands.DialogueType.AfterBattle:
                return (endStory != null && endStory.timeline.Count > 0);
            case StoryCommands.DialogueType.InBattleEnd:
                return (battleEnd != null && battleEnd.timeline.Count > 0);
            case StoryCommands.DialogueType.InBattleStart:
                return (battleStart != null && battleStart.timeline.Count > 0);
            case StoryCommands.DialogueType.InBattlePerformance:
                return (performance != null && performance.timeline.Count > 0);
            case StoryCommands.DialogueType.MapEvent:
                return (mapEvent != null && mapEvent.timeline.Count > 0);
            case StoryCommands.DialogueType.Generic:
                return (generic != null && generic.timeline.Count > 0);
            // None has no case in this method. It lands here, gets logged as unknown, and returns
            // false, while GetStoryPiece and AddStoryPiece handle None without logging.
            default:
                Debug.Log("Unknown dialogue type:" + dialogueType);
                return false;
            }
        }

        /// <summary>
        /// Two empty slots count as equal, and an empty slot never matches a filled one. Only when
        /// both are present does the comparison go down to StoryPiece.IsMatching.
        /// </summary>
        private bool IsMatchingStoryPiece(StoryPiece current,StoryPiece target)
        {
            if(current == null && target == null)
            {
                return true;
            }

            if(current == null || target == null)
            {
                return false;
            }

            return current.IsMatching(target);
        }

        /// <summary>
        /// Checks the cheap scalar fields first and then the seven slots in declaration order,
        /// returning false at the first difference. target must not be null, because its fields are
        /// read straight away.
        /// </summary>
        public bool IsMatching(StoryCollection target)
        {
            if(title != target.title)
            {
                return false;
            }

            if(skitId != target.skitId)
            {
                return false;
            }

            if(collectionType != target.collectionType)
            {
                return false;
            }

            if(!IsMatchingStoryPiece(startStory,target.startStory))
            {
                return false;
            }

            if(!IsMatchingStoryPiece(endStory,target.endStory))
            {
                return false;
            }

            if(!IsMatchingStoryPiece(battleEnd,target.battleEnd))
            {
                return false;
            }

            if(!IsMatchingStoryPiece(battleStart,target.battleStart))
            {
                return false;
            }

            if(!IsMatchingStoryPiece(performance,target.performance))
            {
                return false;
            }

            if(!IsMatchingStoryPiece(mapEvent,target.mapEvent))
            {
                return false;
            }

            if(!IsMatchingStoryPiece(generic,target.generic))
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// One load request built by StoryData.GetResourceList. type tells the consumer what kind of
    /// asset it is, and assetBundleName and assetKey say where to find it.
    /// </summary>
    public class StoryResource
    {
        public StoryResourceType type;
        public string assetBundleName;
        public string assetName;
        public string assetKey;
    }

    /// <summary>
    /// StoryData class represents a group of instructions that are executed together.
    /// </summary>
    [System.Serializable]
    public class StoryData
    {
        /// <summary>
        /// Ordered List of Command for the story data.
        /// </summary>
        public List<StoryDataCommand> commands;
        
        /// <summary>
        /// Order-sensitive. Two lists with the same commands in a different order do not match, so
        /// calling Sort on one side changes the result.
        /// </summary>
        public bool IsMatching(StoryData target)
        {
            // Two null lists match; a null list never matches an allocated one, even if that list
            // is empty.
            if(commands == null && target.commands == null)
            {
                return true;
            }

            if(commands == null || target.commands == null)
            {
                return false;
            }

            if(commands.Count != target.commands.Count)
            {
                return false;
            }

            for(int i=0;i<commands.Count;++i)
            {
                if(!commands[i].IsMatching(target.commands[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// StoryDataCommand represents a single unit of instruction.
        /// </summary>
        [System.Serializable]
        public class StoryDataCommand
        {
            /// <summary>
            /// The command type.
            /// </summary>
            public StoryCommands.Action commandType;
            
            /// <summary>
            /// The resource identifier.
            /// </summary>
            public string resourceId;
            
            /// <summary>
            /// Argument1 for the command.
            /// </summary>
            public int argument1;
            
            /// <summary>
            /// Argument2 for the command.
            /// </summary>
            public int argument2;

            /// <summary>
            /// Argument3 for the command.
            /// </summary>
            public int argument3;

            /// <summary>
            /// Argument4 for the command.
            /// </summary>
            public int argument4;
            
            /// <summary>
            /// Optional text argument for the command. Currently only the dialog text uses this argument.
            /// </summary>
            public string textArgument = "0";

            /// <summary>
            /// Joins the seven fields with commas, for example
            /// "&lt;StoryDataCommand&gt;:PlayBGM,bgm01,0,0,0,0,0" when textArgument keeps its
            /// default of "0".
            /// </summary>
            public override string ToString()
            {
                return string.Format("<StoryDataCommand>:{0},{1},{2},{3},{4},{5},{6}",commandType,resourceId,argument1,argument2,argument3,argument4,textArgument);
            }

            /// <summary>
            /// Compares every field, including all four int arguments and textArgument, even for
            /// command types that leave some of them unset. Strings compare by value, so null only
            /// equals null.
            /// </summary>
            public bool IsMatching(StoryDataCommand target)
            {
                if(commandType != target.commandType)
                {
                    return false;
                }

                if(resourceId != target.resourceId)
                {
                    return false;
                }

                if(argument1 != target.argument1)
                {
                    return false;
                }

                if(argument2 != target.argument2)
                {
                    return false;
                }

                if(argument3 != target.argument3)
                {
                    return false;
                }

                if(argument4 != target.argument4)
                {
                    return false;
                }

                if(textArgument != target.textArgument)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Replaces any existing list with an empty one. The Add methods, Sort and GetResourceList
        /// all use commands directly and need it to be non-null.
        /// </summary>
        public void Initialize()
        {
            commands = new List<StoryDataCommand>();
        }

        /// <summary>
        /// Gets the resource identifier list.
        /// </summary>
        /// <returns>The resource identifier list.</returns>
        public List<int> GetResourceIdList()
        {
            List<int> resourceIdList = new List<int>();
            // Keeps the command order. Any resourceId that does not parse as an int is skipped,
            // including null, shape names from AddDialogue and "None".
            foreach(StoryDataCommand command in commands)
            {
                int resourceId;
                if(int.TryParse(command.resourceId, out resourceId))
                {
                    resourceIdList.Add(resourceId);
                }
            }

            return resourceIdList;
        }
        
        /// <summary>
        /// Gets the resource list. This method looks at the commands, and figures out 
        /// what resources it needs to acquire to display properly.
        /// </summary>
        /// <returns>The resource list.</returns>
        public List<StoryResource> GetResourceList()
        {
            List<StoryResource> resourceList = new List<StoryResource>();
            // Holds every resourceId already handled, across all command types. The first command
            // with a given id decides what happens to it, and later commands with the same id are
            // skipped whatever their type. A PlaySE "12" followed by LoadCharacterL "12" gives
            // only the sound request.
            List<string> resourceIdList = new List<string>();
            foreach(StoryDataCommand command in commands)
            {
                if(resourceIdList.Contains(command.resourceId))
                {
                    continue;
                }

                switch (command.commandType)
                {
                    // Backgrounds and items both become sprite requests in the UI background
                    // bundle, keyed by the asset name that the skit asset id maps to.
                    case StoryCommands.Action.LoadBackground:
                    case StoryCommands.Action.LoadItem:
                        {
                            string assetName = StoryboardUtility.SkitAssetIdToAssetName(command.resourceId);
                            if (string.IsNullOrEmpty(assetName))
                            {
                                // The id is not recorded when the lookup gives nothing, so a later
                                // command with the same id tries the lookup again.
                                break;
                            }

                            StoryResource resource = new StoryResource();
                            resource.assetBundleName = UIUtility.GetUIBackgroundAssetBundlePath(assetName);
                            resource.assetKey = assetName;
                            resource.assetName = assetName;
                            resource.type = StoryResourceType.Sprite;
                            resource.assetName = assetName;
                            resource.assetKey = assetName;
                            resourceList.Add(resource);
                            resourceIdList.Add(command.resourceId);
                            break;
                        }

                    case StoryCommands.Action.PlayBGM:
                        {
                            // The "none" check ignores case, so "None" and "NONE" also mean no
                            // BGM. The id is recorded so it is not checked again.
                            if (command.resourceId.ToLower() == "none")
                            {
                                resourceIdList.Add(command.resourceId);
                                break;
                            }

                            string assetBundleName = Sound.SoundUtility.GetAssetBundleName(command.resourceId);
                            // A BGM whose bundle the AssetLoader does not know is recorded and
                            // skipped, so no request is made for a bundle that is not there.
                            if (!AssetLoader.Instance.ExistThisAssetBundle(assetBundleName))
                            {
                                resourceIdList.Add(command.resourceId);
                                break;
                            }
                            StoryResource resource = new StoryResource();
                            resource.assetBundleName = assetBundleName;
                            resource.assetName = command.resourceId;
                            resource.assetKey = command.resourceId;
                            resource.type = StoryResourceType.BGM;
                            resourceList.Add(resource);
                            resourceIdList.Add(command.resourceId);
                            break;
                        }

                    // Every sound effect points at the same fixed bundle, with the raw resourceId
                    // as its key; assetName is not set on this path.
                    case StoryCommands.Action.PlaySE:
                        {
                            StoryResource resource = new StoryResource();
                            resource.assetBundleName = "sounds/se/home.unity3d";
                            resource.assetKey = command.resourceId;
                            resource.type = StoryResourceType.SE;
                            resourceList.Add(resource);
                            resourceIdList.Add(command.resourceId);
                            break;
                        }

                    case StoryCommands.Action.PlayVoice:
                        {
                            // The resourceId must have at least five parts separated by
                            // underscores, or the indexing below throws IndexOutOfRangeException.
                            // Parts 2 to 4 are joined again, so "a_b_c_d_e" gives the key "c_d_e",
                            // and any sixth or later part is dropped.
                            string[] voicesplitname = command.resourceId.Split('_');
                            string[] newvoicename = new string[] { voicesplitname[2], voicesplitname[3], voicesplitname[4] };
                            string newvoicesplitname = string.Join("_", newvoicename);

                            StoryResource resource = new StoryResource();
                            // A case-sensitive substring check on the full id, so "home" anywhere
                            // in it, including the first two parts that get dropped, selects the
                            // home voice bundle. Anything else gets the battle voice bundle.
                            if (command.resourceId.Contains("home"))
                            {
                                resource.assetBundleName = Jalsato.Service.Noraneco.Sound.SoundUtility.GetAssetBundleNameOfCharaHomeVoice(newvoicesplitname);
                            }
                            else
                            {
                                resource.assetBundleName = Jalsato.Service.Noraneco.Sound.SoundUtility.GetAssetBundleNameOfCharaBattleVoice(newvoicesplitname);
                            }
                            resource.assetKey = newvoicesplitname;
                            resource.type = StoryResourceType.Voice;
                            resourceList.Add(resource);
                            resourceIdList.Add(command.resourceId);
                            break;
                        }

                    // Characters loaded with an effect and character introductions show the same
                    // talk sprite as a plain character load, so they queue it the same way.
                    case StoryCommands.Action.LoadCharacterWithEffectL:
                    case StoryCommands.Action.LoadCharacterWithEffectR:
                    case StoryCommands.Action.CharacterIntroduction:
                    case StoryCommands.Action.LoadCharacterL:
                    case StoryCommands.Action.LoadCharacterR:
                        {
                            // Only the exact string "None" is skipped here, unlike the
                            // case-insensitive BGM check. This path does not record it, so each
                            // such command comes back to this check.
                            if (command.resourceId == "None")
                            {
                                break;
                            }

                            int assetId;
                            // Non-numeric ids skip the master lookup but are still recorded below,
                            // so they produce no request.
                            if (int.TryParse(command.resourceId, out assetId))
                            {
                                var data = Master.Asset.Get(assetId);
                                // A numeric id missing from Master.Asset logs an error and leaves
                                // without recording the id, so every later command with that id
                                // logs again.
                                if (data == null)
                                {
                                    Debug.LogError("CastId not found");
                                    break;
                                }

                                string assetBundleName = UIUtility.GetUICharacterTalkAssetBundlePath(data.assetName);
                                StoryResource resource = new StoryResource();
                                resource.assetBundleName = assetBundleName;
                                // Asset name and key both get the charaTalk_ prefix, so an asset
                                // named "x" is requested as "charaTalk_x".
                                resource.assetName = resource.assetKey = string.Format("charaTalk_{0}", data.assetName);
                                resource.type = StoryResourceType.CharacterTalkSprite;
                                resourceList.Add(resource);
                            }
                            resourceIdList.Add(command.resourceId);
                        }
                        break;
                    default:
                        // Every other command type only records its id. This also blocks any later
                        // command with the same id, including null from UnloadItem and dialogue
                        // shape names.
                        resourceIdList.Add(command.resourceId);
                        break;
                }
            }

            return resourceList;
        }

        /// <summary>
        /// Builds a request that uses the command's resourceId as both asset name and key, with the
        /// bundle and type the caller passes in.
        /// </summary>
        static StoryResource StoryResource(StoryDataCommand command,string assetbundleName,StoryResourceType type)
        {
            StoryResource resource = new StoryResource {assetBundleName = assetbundleName};
            resource.assetName = command.resourceId;
            resource.assetKey = command.resourceId;
            resource.type = type;
            return resource;
        }

        /// <summary>
        /// Sorts the Command into an easily readable order in the editor.
        /// </summary>
        public void Sort()
        {
            // Orders by the enum member's name as text, not by its numeric value. List.Sort is not
            // stable, so commands of the same type may change their relative order, and the order
            // of the list is also the order the commands run in.
            commands.Sort((x,y)=> x.commandType.ToString().CompareTo(y.commandType.ToString()));
        }

        /// <summary>
        /// Adds ResumePerformer command.
        /// </summary>
        public void AddResumePerformer()
        {
            // resourceId "0" is numeric, so GetResourceIdList and GetBattleCastId report a 0 for
            // every resume command.
            StoryDataCommand command = new StoryDataCommand()
            {
                commandType = StoryCommands.Action.ResumePerformer,
                resourceId = "0"
            };
            commands.Add(command);
        }

        /// <summary>
        /// Adds the background command.
        /// </summary>
        /// <param name="backgroundAction">Background action.</param>
        /// <param name="backgroundId">Background identifier.</param>
        /// <param name="duration">Duration.</param>
        public void AddBackground(StoryCommands.BackgroundAction backgroundAction, string backgroundId, int duration)
        {
            // argument1 holds the background action as its int value and argument2 the duration.
            // argument3 and argument4 stay 0.
            StoryDataCommand command = new StoryDataCommand()
            {
                commandType = StoryCommands.Action.LoadBackground,
                resourceId = backgroundId,
                argument1 = (int)backgroundAction,
                argument2 = duration
            };
            commands.Add(command);
        }

        /// <summary>
        /// Adds the a left or right character.
        /// </summary>
        /// <param name="characterLocation">Character location.</param>
        /// <param name="action">Action.</param>
        /// <param name="characterId">Character identifier.</param>
        /// <param name="effectDuration">Effect duration.</param>
        /// <param name="faceIndex">Face index.</param>
        public void AddCharacter(StoryCommands.Action characterLocation, StoryCommands.CharacterEntryExitAction action, string characterId, int effectDuration, int faceIndex)
        {
            // Whatever Action is passed becomes the command type; the method does not check that
            // it is a character action. faceIndex goes in argument3, which AddRightCharacter and
            // AddLeftCharacter leave at 0.
            StoryDataCommand command = new StoryDataCommand();
            command.commandType = characterLocation;
            command.resourceId = characterId;
            command.argument1 = (int)action;
            command.argument2 = effectDuration;
            command.argument3 = faceIndex;
            commands.Add(command);
        }

        /// <summary>
        /// Adds the Right character.
        /// </summary>
        /// <param name="action">CharacterEntryExitAction.</param>
        /// <param name="characterId">Character identifier.</param>
        /// <param name="effectDuration">Effect duration.</param>
        public void AddRightCharacter(StoryCommands.CharacterEntryExitAction action, string characterId, int effectDuration)
        {
            // Same layout as AddCharacter with LoadCharacterR, except there is no face index, so
            // argument3 is 0.
            StoryDataCommand command = new StoryDataCommand()
            {
                commandType = StoryCommands.Action.LoadCharacterR,
                resourceId = characterId,
                argument1 = (int)action,
                argument2 = effectDuration
            };
            commands.Add(command);
        }

        /// <summary>
        /// Adds the left character.
        /// </summary>
        /// <param name="action">CharacterEntryExitAction.</param>
        /// <param name="characterId">Character identifier.</param>
        /// <param name="effectDureation">Effect dureation.</param>
        public void AddLeftCharacter(StoryCommands.CharacterEntryExitAction action, string characterId, int effectDureation)
        {
            // Left-side version of AddRightCharacter, with the same argument layout.
            StoryDataCommand command = new StoryDataCommand()
            {
                commandType = StoryCommands.Action.LoadCharacterL,
                resourceId = characterId,
                argument1 = (int)action,
                argument2 = effectDureation
            };
            commands.Add(command);
        }
        /// <summary>
        /// Loads the item.
        /// </summary>
        /// <param name="itemId">Item identifier.</param>
        public void LoadItem(string itemId)
        {
            // itemId goes through the same sprite lookup as backgrounds when GetResourceList runs.
            StoryDataCommand command = new StoryDataCommand()
            {
                commandType = StoryCommands.Action.LoadItem,
                resourceId = itemId
            };
            commands.Add(command);
        }

        /// <summary>
        /// Unloads the item.
        /// </summary>
        public void UnloadItem()
        {
            // Only the command type is set; resourceId stays null, and GetResourceList records
            // null as a handled id.
            StoryDataCommand command = new StoryDataCommand()
            {
                commandType = StoryCommands.Action.UnloadItem
            };
            commands.Add(command);
        }

        /// <summary>
        /// Adds the BGM.
        /// </summary>
        /// <param name="bgmId">Bgm identifier.</param>
        public void AddBGM(string bgmId)
        {
            // Pass "none" in any case to stop BGM without adding a load request.
            StoryDataCommand command = new StoryDataCommand()
            {
                commandType = StoryCommands.Action.PlayBGM,
                resourceId = bgmId
            };
            commands.Add(command);
        }

        /// <summary>
        /// Adds the SE.
        /// </summary>
        /// <param name="seId">Se identifier.</param>
        public void AddSE(string seId)
        {
            StoryDataCommand command = new StoryDataCommand()
            {
                commandType = StoryCommands.Action.PlaySE,
                resourceId = seId
            };
            // The id becomes the key in the fixed sound effect bundle when resources are
            // collected.
            commands.Add(command);
        }

        /// <summary>
        /// Adds the voice.
        /// </summary>
        /// <param name="seId">Se identifier.</param>
        public void AddVoice(string seId)
        {
            // The id must have five or more parts separated by underscores, or GetResourceList
            // will throw when it splits the id.
            StoryDataCommand command = new StoryDataCommand()
            {
                commandType = StoryCommands.Action.PlayVoice,
                resourceId = seId
            };
            commands.Add(command);
        }

        /// <summary>
        /// Loads the character with effect left.
        /// </summary>
        public void AddLoadCharacterWithEffectL(string characterId, StoryCommands.CharacterEntryExitAction action, int effectDuration, int faceIndex)
        {
            // Uses the same argument layout as AddCharacter: the action in argument1, duration in
            // argument2 and face in argument3.
            StoryDataCommand command = new StoryDataCommand();
            command.commandType = StoryCommands.Action.LoadCharacterWithEffectL;
            command.resourceId = characterId;
            command.argument1 = (int)action;
            command.argument2 = effectDuration;
            command.argument3 = faceIndex;
            commands.Add(command);
        }

        /// <summary>
        /// Loads the character with effect right.
        /// </summary>
        public void AddLoadCharacterWithEffectR(string characterId, StoryCommands.CharacterEntryExitAction action, int effectDuration, int faceIndex)
        {
            // Right-side version of AddLoadCharacterWithEffectL, with the same layout.
            StoryDataCommand command = new StoryDataCommand();
            command.commandType = StoryCommands.Action.LoadCharacterWithEffectR;
            command.resourceId = characterId;
            command.argument1 = (int)action;
            command.argument2 = effectDuration;
            command.argument3 = faceIndex;
            commands.Add(command);
        }

        /// <summary>
        /// Adds the character introduction.
        /// </summary>
        /// <param name="characterId">Character identifier.</param>
        /// <param name="side">Side.</param>
        public void AddCharacterIntroduction(string characterId, int side, int waitTime)
        {
            // side is stored as a raw int in argument1 and waitTime in argument2. GetResourceList
            // queues the character's talk sprite just as it does for a plain load.
            StoryDataCommand command = new StoryDataCommand();
            command.commandType = StoryCommands.Action.CharacterIntroduction;
            command.resourceId = characterId;
            command.argument1 = side;
            command.argument2 = waitTime;
            commands.Add(command);
        }

        /// <summary>
        /// Adds the dialogue.
        /// </summary>
        /// <param name="dialogueShape">Dialogue shape.</param>
        /// <param name="speakerId">Speaker identifier.</param>
        /// <param name="dialogueText">Dialogue text.</param>
        /// <param name="waitTime">Wait time.</param>
        public void AddDialogue(StoryCommands.DialogueShape dialogueShape, int speakerId, string dialogueText, int waitTime)
        {
            // The shape's enum name goes in resourceId, so it never parses as a numeric id. The
            // speaker goes in argument1 and the text replaces the default "0" in textArgument.
            StoryDataCommand command = new StoryDataCommand()
            {
                commandType = StoryCommands.Action.AddDialogue,
                resourceId = dialogueShape.ToString(),
                argument1 = speakerId,
                argument2 = waitTime,
                textArgument = dialogueText
            };
            commands.Add(command);
        }

        /// <summary>
        /// Adds the command.
        /// </summary>
        /// <param name="command">Command.</param>
        public void AddCommand(StoryDataCommand command)
        {
            // Stores the caller's instance itself, so later changes to that object show up in this
            // list.
            commands.Add(command);
        }
    }

    /// <summary>
    /// Story Piece represents a timeline of commands for one scene.
    /// </summary>
    [System.Serializable]
    public class StoryPiece
    {
        /// <summary>
        /// List of StoryData to be played in the particular order.
        /// </summary>
        public List<StoryData> timeline;

        /// <summary>
        /// Default duration between story data. This value gets used if 
        /// each action is performed without explicitly specifying the duration.
        /// </summary>
        public float duration = 0.1f;

        /// <summary>
        /// Compared in IsMatching together with duration and isTappable.
        /// </summary>
        public StoryCommands.DialogueType dialogueType;

        /// <summary>
        /// if true the storypiece can be tapped to proceed
        /// </summary>
        public bool isTappable;

        /// <summary>
        /// Parsing ignores case. Names that are not found and T types that are not enums raise
        /// ArgumentException, and null raises ArgumentNullException, which derives from it, so all
        /// of these return default(T), the value 0 of the enum. A numeric string such as "5" parses
        /// even if no member has that value.
        /// </summary>
        public static T ToEnum<T>(string value)
        {
            try {
                return (T)System.Enum.Parse(typeof(T), value, true);
            } catch(System.ArgumentException) {
                return default(T);
            }
        }

        /// <summary>
        /// The three scalar fields are checked first. duration is a float compared with exact
        /// inequality, so 0.1f and a value that differs only by rounding do not match.
        /// </summary>
        public bool IsMatching(StoryPiece target)
        {
            if(dialogueType != target.dialogueType)
            {
                return false;
            }

            if(duration != target.duration)
            {
                return false;
            }

            if(isTappable != target.isTappable)
            {
                return false;
            }

            // Two null timelines match once the scalar fields agree. A null timeline never matches
            // an allocated one, even an empty one.
            if(timeline == null && target.timeline == null)
            {
                return true;
            }

            if(timeline == null || target.timeline == null)
            {
                return false;
            }

            if(timeline.Count != target.timeline.Count)
            {
                return false;
            }

            // Steps are compared in timeline order, and StoryData.IsMatching compares each step's
            // command list.
            for(int i=0;i<timeline.Count;++i)
            {
                if(!timeline[i].IsMatching(target.timeline[i]))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
