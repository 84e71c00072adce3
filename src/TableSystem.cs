/*
 * Owns one loader object per game data table, fills them from text assets under the Table folder
 * of Resources in Init, and empties them in Clear. Each property hands out the loader's own
 * dictionary, not a copy, so changes made through it are seen by every reader. Init loads the
 * tables in a fixed order and ignores each loader's result; a missing asset makes that loader
 * return false and leaves its table empty. Clear keeps the loader objects and their dictionaries,
 * so Init can refill them afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

public class TableSystem : Singleton<TableSystem> 
{
	/// <summary>
	/// Loader instances are created with the singleton and never replaced, so the dictionaries
	/// behind the properties keep their identity across Clear and Init.
	/// </summary>
	RobotTable m_rRobotTable = new RobotTable();
	PaintTable m_rPaintTable = new PaintTable();
	ReinforceTable m_rReinforceTable = new ReinforceTable();
	SpannerTable m_rSpannerTable = new SpannerTable();
	AnimationTable m_rAnimationTable = new AnimationTable();
	ComboTable m_rComboTable = new ComboTable();
	NpcComboTable m_rNpcComboTable = new NpcComboTable();
	LodTable m_rLodTable = new LodTable();
	ReactionTable m_rReactionTable = new ReactionTable();
	BuildingTable m_rBuildingTable = new BuildingTable();
	ItemTable m_rItemTable = new ItemTable();
	AmmoTable m_rAmmoTable = new AmmoTable();
	FxTable m_rFxTable = new FxTable();
	MessageTable m_rMessageTable = new MessageTable();
	SoundTable m_rSoundTable = new SoundTable();
	WaveTable m_rWaveTable = new WaveTable();

	/// <summary>
	/// The reference can't be swapped through these getters, but the returned dictionary itself can
	/// be changed by callers.
	/// </summary>
	public Dictionary<int, RobotRecord> RobotTable { get { return m_rRobotTable.m_rRobotTable; } }
	public Dictionary<int, Dictionary<int, PaintRecord>> PaintTable { get { return m_rPaintTable.m_rPaintTable; } }
	public Dictionary<int, Dictionary<int, ReinforceRecord>> ReinforceTable { get { return m_rReinforceTable.m_rReinforceTable; } }
	public Dictionary<int, Dictionary<int, SpannerRecord>> SpannerTable { get { return m_rSpannerTable.m_rSpannerTable; } }
	public Dictionary<int, Dictionary<string, AnimationRecord>> AnimationTable { get { return m_rAnimationTable.m_rAnimationTable; } }
	public Dictionary<string, ComboRecord> ComboTable { get { return m_rComboTable.m_rComboTable; } }
	public Dictionary<char, Dictionary<int, Dictionary<int, NpcComboRecord>>> NpcComboTable { get { return m_rNpcComboTable.m_rNpcComboTable; } }
	public Dictionary<int, LodRecord> LodTable { get { return m_rLodTable.m_rLodTable; } }
	public Dictionary<string, ReactionRecord> ReactionTable { get { return m_rReactionTable.m_rReactionTable; } }
	public Dictionary<int, Dictionary<int, BuildingRecord>> BuildingTable { get { return m_rBuildingTable.m_rBuildingTable; } }
	public Dictionary<int, ItemRecord> ItemTable { get { return m_rItemTable.m_rItemTable; } }
	public Dictionary<int, AmmoRecord> AmmoTable { get { return m_rAmmoTable.m_rAmmoTable; } }
	public Dictionary<int, FxRecord> FxTable { get { return m_rFxTable.m_rFxTable; } }
	public Dictionary<int, Dictionary<int, MessageRecord>> MessageTable { get { return m_rMessageTable.m_rMessageTable; } }
	public Dictionary<int, Dictionary<int, SoundRecord>> SoundTable { get { return m_rSoundTable.m_rSoundTable; } }
	public Dictionary<int, WaveRecord> WaveTable { get { return m_rWaveTable.m_rWaveTable; } }
	
	/// <summary>
	/// Calling Init twice without Clear in between re-adds the same keys, and the first duplicate
	/// makes Add throw. An exception escaping a loader is not caught here, so it stops Init and
	/// leaves every table after it in this list unloaded.
	/// </summary>
	public override void Init()
	{
		// Resources.Load returns null when no TextAsset exists at the path; the loader then fails
		// inside TableParser and returns false, which is discarded.
		m_rRobotTable.LoadFromTextAsset((TextAsset)Resources.Load("Table/RobotTable", typeof(TextAsset)));
		m_rPaintTable.LoadFromTextAsset((TextAsset)Resources.Load("Table/PaintTable", typeof(TextAsset)));
		m_rReinforceTable.LoadFromTextAsset((TextAsset)Resources.Load("Table/ReinforceTable", typeof(TextAsset)));
		m_rSpannerTable.LoadFromTextAsset((TextAsset)Resources.Load("Table/SpannerTable", typeof(TextAsset)));			
		m_rAnimationTable.LoadFromTextAsset((TextAsset)Resources.Load("Table/AnimationTable", typeof(TextAsset)));		
		m_rComboTable.LoadFromTextAsset((TextAsset)Resources.Load("Table/ComboTable", typeof(TextAsset)));
		m_rNpcComboTable.LoadFromTextAsset((TextAsset)Resources.Load("Table/NpcComboTable", typeof(TextAsset)));
		m_rLodTable.LoadFromTextAsset((TextAsset)Resources.Load("Table/LodTable", typeof(TextAsset)));
		m_rReactionTable.LoadFromTextAsset((TextAsset)Resources.Load("Table/ReactionTable", typeof(TextAsset)));
		m_rBuildingTable.LoadFromTextAsset((TextAsset)Resources.Load("Table/BuildingTable", typeof(TextAsset)));
		m_rItemTable.LoadFromTextAsset((TextAsset)Resources.Load("Table/ItemTable", typeof(TextAsset)));
		m_rAmmoTable.LoadFromTextAsset((TextAsset)Resources.Load("Table/AmmoTable", typeof(TextAsset)));
		m_rFxTable.LoadFromTextAsset((TextAsset)Resources.Load("Table/FxTable", typeof(TextAsset)));
		m_rMessageTable.LoadFromTextAsset((TextAsset)Resources.Load("Table/MessageTable", typeof(TextAsset)));
		m_rSoundTable.LoadFromTextAsset((TextAsset)Resources.Load("Table/SoundTable", typeof(TextAsset)));
		m_rWaveTable.LoadFromTextAsset((TextAsset)Resources.Load("Table/WaveTable", typeof(TextAsset)));
	}
	
	/// <summary>
	/// Empties every dictionary but keeps the loader objects, so references obtained earlier
	/// through the properties now see empty tables.
	/// </summary>
	public override void Clear()
	{
		RobotTable.Clear();
		PaintTable.Clear();
		ReinforceTable.Clear();
		SpannerTable.Clear();
		AnimationTable.Clear();
		ComboTable.Clear();
		NpcComboTable.Clear();
		LodTable.Clear();
		ReactionTable.Clear();
		BuildingTable.Clear();
		ItemTable.Clear();
		AmmoTable.Clear();
		FxTable.Clear();
		MessageTable.Clear();
		SoundTable.Clear();
		WaveTable.Clear();
	}
}
