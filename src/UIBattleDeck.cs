/*
 * Keeps the battle HUD's main and sub character portraits in step with the active deck character.
 * Init loads the deck's sprites, sets up battleCharacter and shows deck slot 0 as the main
 * portrait. SwitchCharacter only forwards the request to the battle engine. The portraits change
 * later, when ObserveCurrentDeckIndex sees a new index.
 */
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	public class UIBattleDeck
	{
		private int currentDeckIndex;

		private BattleController battleController;

		private UIBattleImagePool battleImagePool;

		public int GetCurrentDeckIndex()
		{
			return this.currentDeckIndex;
		}

		public void Init(BattleController battleController, UIBattleImagePool battleImagePool, BattleInfo info)
		{
			this.currentDeckIndex = 0;
			this.battleController = battleController;
			this.battleImagePool = battleImagePool;
			this.battleImagePool.LoadCharacterSprites(info.serverData.player.characters);
			battleController.battleCharacter.Initialize(battleController, battleImagePool);
			this.SetMainPlayer(0);
		}

		private void ChangePlayer(int subFrameIndex, int currentPlayerDeckIndex, int nextPlayerDeckIndex)
		{
			this.SetMainPlayer(nextPlayerDeckIndex);
			this.SetSubPlayer(subFrameIndex, currentPlayerDeckIndex);
		}

		private void SetMainPlayer(int deckIndex)
		{
			UIBattleImagePool.IconSet iconSet = this.battleImagePool.deckCharacterSprites[deckIndex];
			Jalsato.Service.Noraneco.GameData.Battle.Character character = this.battleController.battleEngine.battleInfo.serverData.player.characters[deckIndex];
			this.battleController.battleHudsLeft.SetCharacterImage(deckIndex, character.helper, iconSet);
		}

		private void SetSubPlayer(int subFrameIndex, int deckIndex)
		{
			UIBattleImagePool.IconSet iconSet = this.battleImagePool.deckCharacterSprites[deckIndex];
			this.battleController.battleCharacter.SetSubCharacter(subFrameIndex, deckIndex, iconSet);
		}

		public void SwitchCharacter(int nextDeckIndex)
		{
			this.battleController.battleEngine.SwitchCharacter(NoranecoMain.Instance.UserId, nextDeckIndex);
		}

		/// <summary>
		/// Moves the newly active character into the main portrait and the old one into the sub
		/// frame that showed the new one. For example, with current 0 and new 2 shown in sub frame
		/// 1, the main portrait shows 2 and sub frame 1 shows 0. An index of -1, or one found in no
		/// sub frame, leaves currentDeckIndex unchanged, so a later call tries again.
		/// </summary>
		public void ObserveCurrentDeckIndex(int characterDeckIndex)
		{
			if (characterDeckIndex > -1 && this.currentDeckIndex != characterDeckIndex)
			{
				int subFrameIndxByDeckIndex = this.battleController.battleCharacter.GetSubFrameIndxByDeckIndex(characterDeckIndex);
				if (subFrameIndxByDeckIndex != -1)
				{
					this.ChangePlayer(subFrameIndxByDeckIndex, this.currentDeckIndex, characterDeckIndex);
					this.currentDeckIndex = characterDeckIndex;
				}
			}
		}
	}
}
