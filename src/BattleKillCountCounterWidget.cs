/*
 * Shows a plain count in a text label: Init resets it to "0", and Set writes any integer as its
 * decimal string.
 */
using Jalsato.Service.Common;


namespace Jalsato.Service.Noraneco
{
    public class BattleKillCountCounterWidget : Widget
    {
        public UIImage counterBase;
        public UIText countValue;

        #region Messages

        public void Init()
        {
            countValue.text = "0";
        }

        #endregion

        #region Public Methods

        public void Set(int count)
        {
            countValue.text = count.ToString ();
        }

        #endregion
    }
}
