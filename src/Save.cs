/*
 * Converts game state between the GameData singleton and a protobuf message. The Save(GameData)
 * constructor snapshots the scalar fields, the current block's data and the column stack. Because
 * the stack is a list of lists, each column is wrapped in a ProtobufList. read copies everything
 * back into GameData and leaves the blocks as raw BlockData in currentBlockData and stackData. The
 * ProtoMember numbers 1 to 17 identify the fields on the wire, so renumbering them makes existing
 * saves unreadable.
 */
using UnityEngine;
using System.Collections.Generic;
using ProtoBuf;

/// <summary>
/// One block's grid position and code, used both for currentBlock and for every entry of the stack.
/// </summary>
[ProtoContract]
public class BlockData {
	[ProtoMember(1)]
	public int column {
		get;
		set;
	}
	
	[ProtoMember(2)]
	public int row {
		get;
		set;
	}

	[ProtoMember(3)]
	public int code {
		get;
		set;
	}
}

[ProtoContract]
public class Save {
	[ProtoMember(1)]
	public int score {
		get;
		set;
	}

	[ProtoMember(2)]
	public int rows {
		get;
		set;
	}

	[ProtoMember(3)]
	public int pointLevel {
		get;
		set;
	}

	[ProtoMember(4)]
	public int colorLevel {
		get;
		set;
	}

	[ProtoMember(5)]
	public int columns {
		get;
		set;
	}

	[ProtoMember(6)]
	public int fallingShades {
		get;
		set;
	}

	[ProtoMember(7)]
	public int shadesSet {
		get;
		set;
	}

	[ProtoMember(8)]
	public float pace {
		get;
		set;
	}
	
	[ProtoMember(9)]
	public float currentPace {
		get;
		set;
	}
	
	[ProtoMember(10)]
	public float paceIncrease {
		get;
		set;
	}
	
	[ProtoMember(11)]
	public float pointsInterval {
		get;
		set;
	}
	
	[ProtoMember(12)]
	public int nextColor {
		get;
		set;
	}

	[ProtoMember(13)]
	public BlockData currentBlock {
		get;
		set;
	}

	[ProtoMember(14)]
	public List<ProtobufList<BlockData>> stack {
		get;
		set;
	}

	[ProtoMember(15)]
	public int countClearScreen {
		get;
		set;
	}

	[ProtoMember(16)]
	public int countRowsFromClearScreen {
		get;
		set;
	}

	[ProtoMember(17)]
	public int countCombos;

	public Save() {

	}

	/// <summary>
	/// currentBlock stays null when GameData has no current block, and read then writes that null
	/// back.
	/// </summary>
	public Save(GameData data) {
		this.score = data.score;
		this.rows = data.rows;
		this.pointLevel = data.pointLevel;
		this.colorLevel = data.colorLevel;
		this.columns = data.columns;
		this.fallingShades = data.fallingShades;
		this.shadesSet = data.shadesSet;
		this.pace = data.pace;
		this.currentPace = data.currentPace;
		this.paceIncrease = data.paceIncrease;
		this.pointsInterval = data.pointsInterval;
		this.nextColor = data.nextColor;
		if(data.currentBlock != null) {
			this.currentBlock = data.currentBlock.data;
		}
		// columns is already assigned above, so serializeStack can use it to size its outer list.
		this.stack = serializeStack(data.stack.stack);
		this.countClearScreen = data.countClearScreen;
		this.countRowsFromClearScreen = data.countRowsFromClearScreen;
		this.countCombos = data.countCombos;
	}

	/// <summary>
	/// Builds one wrapper per column in stack order, holding each block's data in the column's own
	/// order. The capacities columns and 20 are only starting sizes, so larger boards still fit.
	/// </summary>
	public List<ProtobufList<BlockData>> serializeStack(List<List<Block>> stack) {
		List<ProtobufList<BlockData>> list = new List<ProtobufList<BlockData>>(this.columns);

		foreach(List<Block> column in stack) {
			List<BlockData> dataColumn = new List<BlockData>(20);
			foreach(Block block in column) {
				dataColumn.Add(block.data);
			}

			list.Add(new ProtobufList<BlockData>(dataColumn));
		}

		return list;
	}
	
	/// <summary>
	/// Reverses the constructor and writes each field back into the GameData singleton.
	/// </summary>
	public void read() {
		Singleton<GameData>.Instance.score = this.score;
		Singleton<GameData>.Instance.rows = this.rows;
		Singleton<GameData>.Instance.pointLevel = this.pointLevel;
		Singleton<GameData>.Instance.colorLevel = this.colorLevel;
		Singleton<GameData>.Instance.columns = this.columns;
		Singleton<GameData>.Instance.fallingShades = this.fallingShades;
		Singleton<GameData>.Instance.shadesSet = this.shadesSet;
		Singleton<GameData>.Instance.pace = this.pace;
		Singleton<GameData>.Instance.currentPace = this.currentPace;
		Singleton<GameData>.Instance.paceIncrease = this.paceIncrease;
		Singleton<GameData>.Instance.pointsInterval = this.pointsInterval;
		Singleton<GameData>.Instance.nextColor = this.nextColor;
		Singleton<GameData>.Instance.currentBlockData = this.currentBlock;

		List<List<BlockData>> stackData = new List<List<BlockData>>();

		foreach(ProtobufList<BlockData> column in this.stack) {
			// A column whose wrapped list is null comes back as a null entry, not as an empty
			// list.
			stackData.Add(column.backToList());
		}

		Singleton<GameData>.Instance.stackData = stackData;
	
		Singleton<GameData>.Instance.countClearScreen = this.countClearScreen;
		Singleton<GameData>.Instance.countRowsFromClearScreen = this.countRowsFromClearScreen;
		Singleton<GameData>.Instance.countCombos = this.countCombos;
	}
}
