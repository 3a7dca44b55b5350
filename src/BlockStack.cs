using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// The landed blocks, one list a column from the bottom up with no holes, so a block's row is its
/// index; adding and removing keep every block's data.row equal to it.
/// </summary>
public class BlockStack {
	public List<List<Block>> stack;

	public BlockStack(List<List<Block>> stack) {
		this.stack = stack;
		for(int col = 0; col < stack.Count; col++) {
			renumber(col);
		}
	}

	public BlockStack(int columns) {
		stack = new List<List<Block>>(columns);
		for(int col = 0; col < columns; col++) {
			stack.Add(new List<Block>(20));
		}
	}

	public List<Block> column(int columnNumber) {
		return stack[columnNumber];
	}

	/// <summary>
	/// Null outside the board and above a column's top block.
	/// </summary>
	public Block blockInColumnAndRow(int columnNumber, int rowNumber) {
		if(columnNumber < 0 || columnNumber >= stack.Count || rowNumber < 0 || rowNumber >= stack[columnNumber].Count) {
			return null;
		}
		return stack[columnNumber][rowNumber];
	}

	public void addBlock(Block block) {
		List<Block> column = stack[block.data.column];
		column.Add(block);
		block.data.row = column.Count - 1;
	}

	/// <summary>
	/// The blocks above drop one row in the data; their animation is the caller's.
	/// </summary>
	public void removeBlock(Block block) {
		if(stack[block.data.column].Remove(block)) {
			renumber(block.data.column);
		}
	}

	public List<Block> blocksAboveRow(int rowNumber) {
		List<Block> blocks = new List<Block>();
		foreach(List<Block> column in stack) {
			for(int row = rowNumber + 1; row < column.Count; row++) {
				blocks.Add(column[row]);
			}
		}
		return blocks;
	}

	/// <summary>
	/// Rows with a block in every column, whatever their shades: the lowest column's height.
	/// </summary>
	public int fullRows() {
		int full = int.MaxValue;
		foreach(List<Block> column in stack) {
			full = Math.Min(full, column.Count);
		}
		return stack.Count == 0 ? 0 : full;
	}

	public bool isEmpty() {
		return stack.TrueForAll(column => column.Count == 0);
	}

	public void performOnEachBlock(Action<Block> action) {
		foreach(List<Block> column in stack) {
			foreach(Block block in column.ToArray()) {
				action(block);
			}
		}
	}

	private void renumber(int columnNumber) {
		List<Block> column = stack[columnNumber];
		for(int row = 0; row < column.Count; row++) {
			column[row].data.row = row;
		}
	}
}
