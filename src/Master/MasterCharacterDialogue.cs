#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 414
namespace Jalsato.Service.Noraneco.Master
{
    public class MasterCharacterDialogue : Jalsato.Master.MasterWrapperBase<CharacterDialogue, CharacterDialogue.Element, int>
    {
        /// <summary>
        /// The pinch lines come in main, sub and solo variants, each read from its own field.
        /// </summary>
        public static string GetPinchMainText(int id)
        {
            CharacterDialogue.Element element = Get(id);
            if (element == null)
            {
                string text = "MasterCharacterDialogue: Not Found. Id = " + id.ToString();
                Debug.LogError(text);
                // The error text is returned on purpose as the dialogue string, so a missing row
                // shows up visibly wherever the line appears.
                return text;
            }
            return MasterText.Localize(element.pinchMain);
        }

        public static string GetPinchSubText(int id)
        {
            CharacterDialogue.Element element = Get(id);
            if (element == null)
            {
                string text = "MasterCharacterDialogue: Not Found. Id = " + id.ToString();
                Debug.LogError(text);
                return text;
            }
            return MasterText.Localize(element.pinchSub);
        }

        public static string GetPinchSoloText(int id)
        {
            CharacterDialogue.Element element = Get(id);
            if (element == null)
            {
                string text = "MasterCharacterDialogue: Not Found. Id = " + id.ToString();
                Debug.LogError(text);
                return text;
            }
            return MasterText.Localize(element.pinchSolo);
        }

        public static string GetDeadText(int id)
        {
            CharacterDialogue.Element element = Get(id);
            if (element == null)
            {
                string text = "MasterCharacterDialogue: Not Found. Id = " + id.ToString();
                Debug.LogError(text);
                return text;
            }
            return MasterText.Localize(element.dead);
        }

        /// <summary>
        /// The killing line is a format template. value fills placeholder {0}, so a localized "{0}
        /// down" with value 3 gives "3 down".
        /// </summary>
        public static string GetKillingText(int id, int value)
        {
            CharacterDialogue.Element element = Get(id);
            if (element == null)
            {
                string text = "MasterCharacterDialogue: Not Found. Id = " + id.ToString();
                Debug.LogError(text);
                return text;
            }
            // string.Format throws if the localized template refers to an index above {0}, because
            // only one argument is supplied.
            return string.Format(MasterText.Localize(element.killing), value);
        }

        public static string GetSearchingText(int id)
        {
            CharacterDialogue.Element element = Get(id);
            if (element == null)
            {
                string text = "MasterCharacterDialogue: Not Found. Id = " + id.ToString();
                Debug.LogError(text);
                return text;
            }
            return MasterText.Localize(element.searching);
        }

        /// <summary>
        /// The sub-boss kill lines follow the same main, sub and solo split as the pinch lines.
        /// </summary>
        public static string GetKillingSubBossMainText(int id)
        {
            CharacterDialogue.Element element = Get(id);
            if (element == null)
            {
                string text = "MasterCharacterDialogue: Not Found. Id = " + id.ToString();
                Debug.LogError(text);
                return text;
            }
            return MasterText.Localize(element.killingSubBossMain);
        }

        public static string GetKillingSubBossSubText(int id)
        {
            CharacterDialogue.Element element = Get(id);
            if (element == null)
            {
                string text = "MasterCharacterDialogue: Not Found. Id = " + id.ToString();
                Debug.LogError(text);
                return text;
            }
            return MasterText.Localize(element.killingSubBossSub);
        }

        public static string GetKillingSubBossSoloText(int id)
        {
            CharacterDialogue.Element element = Get(id);
            if (element == null)
            {
                string text = "MasterCharacterDialogue: Not Found. Id = " + id.ToString();
                Debug.LogError(text);
                return text;
            }
            return MasterText.Localize(element.killingSubBossSolo);
        }
    }
}
#pragma warning restore 162
#pragma warning restore 219
#pragma warning restore 414
