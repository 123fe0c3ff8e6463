/*
 * Describes the passive-skill master row and turns its description into display text.
 * GetDescription localizes the description key and hands the text to AnalyzeTag. AnalyzeTag scales
 * this row's trigger value and the linked buff's timer and parameters to the given level, then
 * replaces the bracketed tags in the text with those numbers.
 */
using Jalsato.Master;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco.Master
{
    public class PassiveSkill : MasterBase<PassiveSkill, PassiveSkill.Element, int> {
	
        public enum Target
        {
            Self = 1,
            Ally = 2,
            Other = 3,
        }

        public enum TargetType {
            None = 0,
            Element = 1,
        }

        public enum Trigger
        {
            None  = 0,
            Initialize = 1,
            CriticalAttack = 2,
            Guard = 3,
            AttackTarget = 5,
            HpGreaterThanOrEqual = 7,
            HpLessThanOrEqual = 8,
            AttackTargetBuff = 9,
            WeaponElement = 11,
            AttackProbability = 15,
            SkillElement = 16,
            SkillAttackTarget = 17,
            SkillAttackProbability = 18,
            Skill = 19,
            KnockBackToSameTeam = 20,
            SpecialAttack = 21,
            Killed = 22,
            Mode = 23,
        }

        public enum Type
        {
            Buff = 1,
            Debuff = 2,
        }

        [System.Serializable]
        public class Element : IMasterElement<int>
        {
            public int id;
            public string name;
            public string description;
            public int type;
            public int target;
            public int targetType;
            public int targetValue;
            public int trigger;
            public int triggerValueMin;
            public int triggerValueMax;
            public float triggerValueExponent;
            public int masterBuffId;


            public int GetKey()
            {
                return id;
            }

            /// <summary>
            /// Positions here must line up with the array p built in AnalyzeTag, because tags[i] is
            /// filled from p[i]. Each entry lacks its closing bracket, so suffixed forms such as
            /// [timer/10] also match. Entries starting with [f print one decimal place, and the
            /// others print a truncated integer.
            /// </summary>
            static string[] tags = {
                "[timer",
                "[triggerValue",
                "[parameter1",
                "[parameter2",
                "[ftimer",
                "[ftriggerValue",
                "[fparameter1",
                "[fparameter2",
            };

            string AnalyzeTag(string text, int level, int maxLevel)
            {
	            // masterBuffId has to resolve, since buffElement is read without a null check. The
	            // timer and both parameters come from the buff row, and triggerValue comes from
	            // this row.
	            var buffElement = MasterBuff.Get(this.masterBuffId);
                var timer = Utils.CalculateLevelParameter(level, maxLevel, buffElement.timerMin, buffElement.timerMax, buffElement.timerExponent);
                var triggerValue = Utils.CalculateLevelParameter(level, maxLevel, this.triggerValueMin, this.triggerValueMax, this.triggerValueExponent);
                var parameter1 = Utils.CalculateLevelParameter(level, maxLevel, buffElement.parameter1Min, buffElement.parameter1Max, buffElement.parameter1Exponent);
                var parameter2 = Utils.CalculateLevelParameter(level, maxLevel, buffElement.parameter2Min, buffElement.parameter2Max, buffElement.parameter2Exponent);

                // The second half of p repeats the first half, so a plain tag and its [f variant
                // show the same value in different formats. Example: a computed timer of 90 gives
                // 3.0, which [timer] prints as 3 and [ftimer] prints as 3.0.
                double[] p = {
                    timer / 30.0,
                    triggerValue / 10.0,
                    CalculateParameter((Buff.Action)buffElement.action1, (Buff.ParameterType)buffElement.parameterType1, parameter1),
                    CalculateParameter((Buff.Action)buffElement.action2, (Buff.ParameterType)buffElement.parameterType2, parameter2),
                    timer / 30.0,
                    triggerValue / 10.0,
                    CalculateParameter((Buff.Action)buffElement.action1, (Buff.ParameterType)buffElement.parameterType1, parameter1),
                    CalculateParameter((Buff.Action)buffElement.action2, (Buff.ParameterType)buffElement.parameterType2, parameter2),
                };

                for (var i = 0; i < tags.Length; i++)
                {
                    if (text.Contains(tags[i]))
                    {
                        int idx = text.IndexOf(tags[i]);
                        // Measures from the tag's start to the first ']' after it, so length + 1
                        // spans the whole tag including any suffix. With no ']' after the tag, the
                        // text is left unchanged for this entry.
                        int length = text.Substring(idx, text.Length - idx).IndexOf(']');

                        if(length >= 0)
                        { 
                            string textTag = text.Substring(idx, length + 1);
                            float val = (float)p[i];

                            // Suffixes scale the value for display. With p[1] = 25,
                            // [triggerValue/10] becomes 2 after 2.5 is truncated, while
                            // [ftriggerValue/10] becomes 2.5.
                            if (textTag.EndsWith("/10]"))
                            {
                                val *= 0.1f;
                            }
                            else if (textTag.EndsWith("/100]"))
                            {
                                val *= 0.01f;
                            }

                            // Replace swaps every occurrence of this exact tag text. Only the
                            // first tag found for each entry is measured, so a second form of the
                            // same entry with a different suffix stays in the text. The
                            // one-decimal format uses the current culture's decimal separator.
                            if (textTag.StartsWith("[f"))
                            {
                                text = text.Replace(textTag, val.ToString("0.0")); //少数第1位
                            }
                            else
                            {
                                text = text.Replace(textTag, ((int)val).ToString());
                            }
                        }
                    }
                }
                return text;
            }

            double CalculateParameter(Buff.Action action, Buff.ParameterType parameterType, double parameter)
            {
                // Percent parameters are divided by 10, and so are the two abnormal-state actions
                // whatever their parameter type, so a stored 150 becomes 15. Every other
                // combination passes through unchanged.
                switch (parameterType)
                {
                    case Buff.ParameterType.Percent:
                        return parameter / 10.0;
                    default:
                        switch (action)
                        {
                            case Buff.Action.AbnormalStateProbabilityUp:
                            case Buff.Action.PreventAbnormalState:
                                return parameter / 10.0;
                            default:
                                break;
                        }
                        break;
                }
                return parameter;
            }

            public string localizedName
            {
                get {
                    return MasterText.Localize(this.name);
                }
            }

            public string GetDescription(int level, int maxLevel)
            {
                return AnalyzeTag(MasterText.Localize(this.description), level, maxLevel);
            }
        }
    }
}
