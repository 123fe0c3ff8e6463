/******************************************
 * GuildRankIconWidget
 * ギルドのランクアイコン
 ******************************************/
namespace Jalsato.Service.Noraneco
{
    using UnityEngine;
	using Jalsato.Service.Noraneco.Master;

    /// <summary>
    /// Shows a guild rank as two images, a base rank icon and a grade icon, both loaded from the
    /// same guild asset bundle.
    /// </summary>
    public class GuildRankIconWidget : Jalsato.Service.Common.Widget
    {
        /// <summary>
        /// Rank and grade ids stay 0 until InitializeByRanking finds a master entry, and GetRank
        /// and GetGrade return these stored values.
        /// </summary>
        private int rank;
        private int grade;

        public Jalsato.Service.Common.UIImage baseIcon;
        public Jalsato.Service.Common.UIImage gradeIcon;


        public int GetRank() { return rank; }
        public int GetGrade() { return grade; }


        //
        //● init
        //
		public void InitializeByRanking(int termId, int ranking)
		{
			GuildRankIcon.Element elm = MasterGuildRankIcon.GetByTermIdAndRanking(termId, ranking);
			// If no master entry matches the term and ranking, the ids and both images keep their
			// earlier state.
			if (elm != null)
			{
				rank = elm.rankId;
				grade = elm.gradeId;
				this.SetRank(elm.rankIconName);
				this.SetGrade(elm.gradeIconName);
			}
		}
		
        //
        //● set image
        //
		private void SetRank(string imageName)
		{
			// string.Format with no arguments returns the path unchanged, so both setters read
			// from this one bundle.
			string assetPath = string.Format("ui/uiimage/guild.unity3d");
			baseIcon.imageName = imageName;
			baseIcon.LoadAssetBundleImageWithLoading(baseIcon.imageName, assetPath);
		}
		
		private void SetGrade(string imageName)
		{
			string assetPath = string.Format("ui/uiimage/guild.unity3d");
			gradeIcon.imageName = imageName;
			gradeIcon.LoadAssetBundleImageWithLoading(gradeIcon.imageName, assetPath);
		}
	}
}
