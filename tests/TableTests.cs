/*
 * Covers the tab-separated table layer: the generic parser that turns a header line and data lines
 * into numbered rows of named cells, and each typed loader that converts those cells into its
 * record fields and keyed dictionaries. Text builds an in-memory TextAsset, so no asset files are
 * involved. The last test switches the current culture to a comma-decimal one and back, checking
 * that numeric cells are read with a dot separator whatever the machine locale.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class TableTests
	{
		/// <summary>
		/// Joins with "\n", so the first argument is the header and each further argument one data
		/// row.
		/// </summary>
		static TextAsset Text(params string[] rLines) { return new TextAsset { text = string.Join("\n", rLines) }; }

		[Fact]
		public void Parser_TakesHeaderAsColumnNamesAndNumbersRowsFromOne()
		{
			Dictionary<int, Dictionary<string, string>> r = new Dictionary<int, Dictionary<string, string>>();
			Assert.True(TableParser.LoadFromTextAsset(Text("Id\tName", "7\tA", "8\tB"), "\t", ref r));
			// Rows are numbered 1 and 2 by position; the Id cells 7 and 8 are not used as keys.
			Assert.Equal(new[] { 1, 2 }, r.Keys);
			Assert.Equal("B", r[2]["Name"]);
		}

		[Fact]
		public void Parser_RefusesRowLongerThanHeader()
		{
			Dictionary<int, Dictionary<string, string>> r = new Dictionary<int, Dictionary<string, string>>();
			// Two cells under a one-column header must make the whole load fail.
			Assert.False(TableParser.LoadFromTextAsset(Text("Id", "1\textra"), "\t", ref r));
		}

		[Fact]
		public void Parser_TokenIsARegex()
		{
			Dictionary<int, Dictionary<string, string>> r = new Dictionary<int, Dictionary<string, string>>();
			// The separator is taken as a regular expression, so " +" splits on runs of spaces and
			// the double space yields two cells.
			Assert.True(TableParser.LoadFromTextAsset(Text("A B", "1  2"), " +", ref r));
			Assert.Equal("2", r[1]["B"]);
		}

		[Fact]
		public void Loaders_ReadTheirOwnRow()
		{
			RobotTable rRobot = new RobotTable();
			rRobot.LoadFromTextAsset(Text("Id\tName\tPower\tHp\tRHand\tLobbyPos", "3\tR03\t55.5\t900\tHand\t1 2 3"));
			Assert.Equal(55.5f, rRobot.m_rRobotTable[3].m_fPower);
			Assert.Equal("Hand", rRobot.m_rRobotTable[3].m_strRHand);
			Assert.Equal(new Vector3(1, 2, 3), rRobot.m_rRobotTable[3].m_rLobbyPos);

			PaintTable rPaint = new PaintTable();
			rPaint.LoadFromTextAsset(Text("Id\tPaintId\tRed\tSilver", "3\t2\t255\t400"));
			// A Red cell of 255 becomes a color channel of 1.
			Assert.Equal(1f, rPaint.m_rPaintTable[3][2].m_rColor.r);
			Assert.Equal(400, rPaint.m_rPaintTable[3][2].m_iSilver);

			ReinforceTable rReinforce = new ReinforceTable();
			rReinforce.LoadFromTextAsset(Text("Id\tReinforce\tPower\tProbability", "3\t4\t20\t60"));
			Assert.Equal(60, rReinforce.m_rReinforceTable[3][4].m_iProbability);

			SpannerTable rSpanner = new SpannerTable();
			rSpanner.LoadFromTextAsset(Text("Id\tSpannerId\tProductId\tQuantity\tPrice", "0\t1\tgold_10\t10\t0.99"));
			Assert.Equal("gold_10", rSpanner.m_rSpannerTable[0][1].m_strProductId);

			AnimationTable rAnimation = new AnimationTable();
			rAnimation.LoadFromTextAsset(Text("Id\tName\tStartFrame\tEndFrame\tLoop\tCollParts", "3\tKick01\t5\t25\t0\tRFoot"));
			Assert.Equal(25, rAnimation.m_rAnimationTable[3]["Kick01"].m_iEndFrame);
			Assert.False(rAnimation.m_rAnimationTable[3]["Kick01"].m_bLoop);

			ComboTable rCombo = new ComboTable();
			rCombo.LoadFromTextAsset(Text("Name\tCombo", "Kick02\tKK"));
			Assert.Equal("KK", rCombo.m_rComboTable["Kick02"].m_strCombo);

			NpcComboTable rNpcCombo = new NpcComboTable();
			rNpcCombo.LoadFromTextAsset(Text("Key\tIndex\tSubIndex\tName", "K\t1\t0\tKick01"));
			// The NPC combo table nests by key character, then Index, then SubIndex.
			Assert.Equal("Kick01", rNpcCombo.m_rNpcComboTable['K'][1][0].m_strName);

			LodTable rLod = new LodTable();
			rLod.LoadFromTextAsset(Text("Id\tDodgePercent\tAssaultStartDelay", "2\t30\t0.5"));
			Assert.Equal(30f, rLod.m_rLodTable[2].m_fDodgePercent);

			ReactionTable rReaction = new ReactionTable();
			rReaction.LoadFromTextAsset(Text("Action\tReaction", "Kick03\tDamage02"));
			Assert.Equal("Damage02", rReaction.m_rReactionTable["Kick03"].m_strReaction);

			BuildingTable rBuilding = new BuildingTable();
			rBuilding.LoadFromTextAsset(Text("Id\tBuildingTid\tHp\tArmor", "0\t2\t500\t5"));
			Assert.Equal(500, rBuilding.m_rBuildingTable[0][2].m_iHp);

			ItemTable rItem = new ItemTable();
			rItem.LoadFromTextAsset(Text("Id\tName\tComboKey\tType\tAmmoTid", "6\tI06\tF\t2\t1"));
			// A Type cell of 2 maps to LAUNCH, and the ComboKey cell is read as a single char.
			Assert.Equal(CompItem.ItemType.LAUNCH, rItem.m_rItemTable[6].m_eType);
			Assert.Equal('F', rItem.m_rItemTable[6].m_chComboKey);

			AmmoTable rAmmo = new AmmoTable();
			rAmmo.LoadFromTextAsset(Text("Id\tName\tReaction\tPower", "1\tA01\tDamage02\t120"));
			Assert.Equal("Damage02", rAmmo.m_rAmmoTable[1].m_strReaction);

			FxTable rFx = new FxTable();
			rFx.LoadFromTextAsset(Text("Id\tName\tLifeTime", "7\tF07\t1.5"));
			Assert.Equal(1.5f, rFx.m_rFxTable[7].m_fLifeTime);

			MessageTable rMessage = new MessageTable();
			rMessage.LoadFromTextAsset(Text("Id\tLocaleId\tMessage", "5\t0\tBuy a robot first."));
			Assert.Equal("Buy a robot first.", rMessage.m_rMessageTable[5][0].m_strMessage);

			SoundTable rSound = new SoundTable();
			rSound.LoadFromTextAsset(Text("Id\tSoundId\tName\tVolume", "1\t7\tsfx_standup\t0.8"));
			// The outer key is the row's Id of 1, looked up here through the ST_SFX enum value.
			Assert.Equal("sfx_standup", rSound.m_rSoundTable[(int)SoundRecord.SoundType.ST_SFX][7].m_strName);

			WaveTable rWave = new WaveTable();
			rWave.LoadFromTextAsset(Text("Id\tRobotList\tItemList\tReinforceList", "4\t0 1\t-1 6\t2 3"));
			Assert.Equal(new[] { 0, 1 }, rWave.m_rWaveTable[4].m_rRobotList);
			// Space-separated lists become int arrays, and -1 is kept as an entry.
			Assert.Equal(new[] { -1, 6 }, rWave.m_rWaveTable[4].m_rItemList);
		}

		[Fact]
		public void Loaders_ReadDotDecimalsUnderACommaLocale()
		{
			// Cloning the invariant culture gives a writable copy whose separators can be swapped.
			CultureInfo rOld = CultureInfo.CurrentCulture, rComma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
			rComma.NumberFormat.NumberDecimalSeparator = ",";
			rComma.NumberFormat.NumberGroupSeparator = ".";
			CultureInfo.CurrentCulture = rComma;
			try
			{
				SoundTable rSound = new SoundTable();
				rSound.LoadFromTextAsset(Text("Id\tSoundId\tVolume", "1\t7\t0.8"));
				Assert.Equal(0.8f, rSound.m_rSoundTable[1][7].m_fVolume);
				AmmoTable rAmmo = new AmmoTable();
				rAmmo.LoadFromTextAsset(Text("Id\tMoveSpeed", "1\t12.5"));
				Assert.Equal(12.5f, rAmmo.m_rAmmoTable[1].m_fMoveSpeed);
				AnimationTable rAnimation = new AnimationTable();
				rAnimation.LoadFromTextAsset(Text("Id\tName\tMoveDistance", "3\tKick01\t0.5"));
				Assert.Equal(0.5f, rAnimation.m_rAnimationTable[3]["Kick01"].m_fMoveDistance);
			}
			finally { CultureInfo.CurrentCulture = rOld; }
		}
	}
}
