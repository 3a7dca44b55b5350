using UnityEngine;
using System;

/// <summary>
/// A block of one shade. Its x is the left edge of its column and its y the centre of its row, so
/// Board.Update can take the bottom edge as y - BlockSize.y / 2.
/// </summary>
public class Block : MonoBehaviour {
	public BlockData data;
	public Sounds sounds;
	public bool isMoving;
	public bool isAccelerated;
	public float paceScale = 1;
	public bool isBeingDragged;
	public bool shouldBeRemoved;
	public int connections;

	private Action completion;
	private float nextKeyMove;

	public static float xFromColumn(int column) {
		return -Board.ScreenWidth / 2 + column * Board.BlockSize.x;
	}

	public static float yFromRow(int row) {
		return -Board.ScreenHeight / 2 + Board.bottomSpacing + (row + 0.5f) * Board.BlockSize.y;
	}

	/// <summary>
	/// y is measured from the bottom of the stack, with the banner spacing already removed.
	/// </summary>
	public static int rowFromY(float y) {
		return Mathf.FloorToInt((y + Board.ScreenHeight / 2) / Board.BlockSize.y);
	}

	public static int columnFromX(float x) {
		return Mathf.Clamp(Mathf.FloorToInt((x + Board.ScreenWidth / 2) / Board.BlockSize.x), 0, Singleton<GameData>.Instance.columns - 1);
	}

	/// <summary>
	/// A new block at the top of its column.
	/// </summary>
	public void initialize(Vector2 size, int code, int column) {
		data = new BlockData();
		data.code = code;
		data.column = column;
		data.row = -1;
		transform.localScale = size;
		transform.position = new Vector2(xFromColumn(column), Board.ScreenHeight / 2 - size.y / 2);
		updateColor();
	}

	public void initialize(BlockData data) {
		this.data = data;
		transform.localScale = Board.BlockSize;
		updateColor();
	}

	/// <summary>
	/// Steers to the column under x, stopping at the last column that the stack leaves free at the
	/// block's height. Either way the tutorial checks the column reached.
	/// </summary>
	public void setColumnToX(float x, bool animated) {
		setColumn(columnFromX(x), animated);
	}

	public void moveLeft() {
		moveByKey(-1);
	}

	public void moveRight() {
		moveByKey(1);
	}

	/// <summary>
	/// A held key moves one column each 0.15 s.
	/// </summary>
	private void moveByKey(int step) {
		if(Time.time >= nextKeyMove) {
			nextKeyMove = Time.time + 0.15f;
			setColumn(data.column + step, true);
		}
	}

	private void setColumn(int target, bool animated) {
		isBeingDragged = true;
		BlockStack stack = Singleton<GameData>.Instance.stack;
		target = Mathf.Clamp(target, 0, Singleton<GameData>.Instance.columns - 1);
		float bottom = transform.position.y - Board.BlockSize.y / 2;
		int column = data.column;
		while(column != target) {
			int next = column + Math.Sign(target - column);
			if(yFromRow(stack.column(next).Count) - Board.BlockSize.y / 2 > bottom) {
				break;
			}
			column = next;
		}
		if(column != data.column) {
			data.column = column;
			sounds.playMoveForColor(data.code);
			if(animated) {
				iTween.MoveTo(gameObject, iTween.Hash("x", xFromColumn(column), "time", 0.1f, "easeType", "easeOutSine"));
			} else {
				iTween.Stop(gameObject);
				transform.position = new Vector2(xFromColumn(column), transform.position.y);
			}
		}
		Singleton<Tutorial>.Instance.check(data.column);
	}

	public void accelerate(float scale) {
		if(!isAccelerated) {
			sounds.playAccelerateForColor(data.code);
		}
		isAccelerated = true;
		paceScale = scale;
	}

	public void deaccelerate(float scale) {
		isAccelerated = false;
		paceScale = 1;
	}

	/// <summary>
	/// Lands the block: it takes its column's x and falls no more.
	/// </summary>
	public void stop() {
		removeAnimation();
		isAccelerated = false;
		paceScale = 1;
		isBeingDragged = false;
		transform.position = new Vector2(xFromColumn(data.column), transform.position.y);
	}

	/// <summary>
	/// Slides onto the lower block's place (this block's row once the lower one has left the
	/// stack), takes the next shade and counts the connection, then runs the action.
	/// </summary>
	public void connect(Block blockBelow, Action actionOnCompletion) {
		isMoving = true;
		animate("y", yFromRow(data.row), 0.15f, () => {
			data.code++;
			connections++;
			updateColor();
			sounds.playBlend(connections - 1);
			isMoving = false;
			if(actionOnCompletion != null) {
				actionOnCompletion();
			}
		});
	}

	public void remove() {
		Destroy(gameObject);
	}

	/// <summary>
	/// Shrinks the block away with the row sound, then runs the action.
	/// </summary>
	public Action removeWithCompletion(Action action) {
		return () => {
			shouldBeRemoved = true;
			sounds.playRow(data.code);
			completion = action;
			iTween.ScaleTo(gameObject, iTween.Hash("x", 0, "y", 0, "time", 0.2f, "oncomplete", "completed"));
		};
	}

	/// <summary>
	/// Drops the block onto its new row, then runs the action.
	/// </summary>
	public Action bounceDownWithCompletion(Action action) {
		return () => {
			isMoving = true;
			animate("y", yFromRow(data.row), 0.3f, () => {
				isMoving = false;
				if(action != null) {
					action();
				}
			});
		};
	}

	public void removeAnimation() {
		iTween.Stop(gameObject);
	}

	private void animate(string axis, float value, float time, Action action) {
		completion = action;
		iTween.MoveTo(gameObject, iTween.Hash(axis, value, "time", time, "easeType", "easeOutBounce", "oncomplete", "completed"));
	}

	void completed() {
		Action action = completion;
		completion = null;
		if(action != null) {
			action();
		}
	}

	private void updateColor() {
		GetComponent<Renderer>().material.color = Singleton<Colors>.Instance.shade(data.code);
	}
}
