/*
 * Runs a column-drop puzzle on a Unity board. Start measures the camera view, initialize prepares
 * game data, the tutorial or a saved game, and startGame shows the next-column indicator and
 * spawns the first block. Each frame Update lowers the falling block one pace step and reads
 * touch, mouse or arrow keys to steer it. When the block lands, stoppedBlock adds it to the stack
 * and starts a chain: checkForMatchesBelow merges same-colored neighbours, checkForFullRow clears
 * a uniform row, and the chain then calls spawnBlock or finish. State is shared through GameData
 * and static screen metrics, and each step of the chain waits on animation completion callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Board : MonoBehaviour {
	// gameobjects
	public Sounds sounds;
    public Block blockObject;
    public UIView view;
	public TutorialOverlay overlay;
	public Ads ads;
	/// <summary>
	/// Black bar drawn under a banner ad. addBlackAd creates it once and re-parents it;
	/// removeAllBlocks and updateForBannerAd detach it.
	/// </summary>
	private UIView blackAd;

	// screen
    public static float ScreenHeight;
    public static Vector2 BlockSize;
    public static float TopBarScale;
    public static int rows;
	public static float ScreenWidth = 0;

	// data
	public GameData data;
    public HUD hud;
	public Highlight highlight;
	public Highlight highlightObject;
	public UIView indicator;
	/// <summary>
	/// Small marker parented to the highlight. showHighlight places it on the slot where the
	/// falling block would land in the pointed column.
	/// </summary>
	private UIView helper;
    public bool isPaused;
    public bool isPlaying;
	public bool gesturesEnabled = true;
	/// <summary>
	/// Column where the next block will spawn. startGame treats 0 as not yet chosen and rolls a
	/// random column.
	/// </summary>
	public int nextColumn;
	/// <summary>
	/// Most recently spawned block. checkForFullRow uses it to decide game over.
	/// </summary>
	public Block lastBlock;

    private Vector2 initialPoint;
    private Vector2 touchPoint;
	private bool movedSinceFirstTouch;
	private bool swiped;
	private bool stationary;
	private DateTime startOfTouch;
	/// <summary>
	/// Number of merges started by checkForAnyMatches that are still animating. The last one to
	/// finish triggers a new scan.
	/// </summary>
	private int concurrentBlocksCount;
	/// <summary>
	/// Set by leveledUp when an ad is due. spawnBlock then shows the ad instead of a block.
	/// </summary>
	private bool aboutToShowAd;
	private bool showedAdsOnce;

	/// <summary>
	/// Blocks spawned since the last 4-connection combo. Once it goes past 1, spawnBlock resets the
	/// consecutive combo count.
	/// </summary>
	private int blocksFromLastMaxCombo;

	/// <summary>
	/// World height reserved for a banner at the bottom. Update subtracts it when working out where
	/// the falling block lands.
	/// </summary>
	public static float bottomSpacing;

    void Start() {
		Application.targetFrameRate = 60;
		// An orthographic camera sees twice its size vertically. For example, size 5 gives a
		// height of 10, and aspect 0.5625 gives a width of 5.625 and a TopBarScale of 0.028125.
		ScreenHeight = 2 * Camera.main.orthographicSize;
		ScreenWidth = ScreenHeight * Camera.main.aspect;
		TopBarScale = ScreenWidth / ScreenHeight * 0.05f;
		initialize(0);
	}

	/// <summary>
	/// Mode 0 also hides the indicator, and mode 2 skips the tutorial. For a resumed game, saved
	/// blocks are rebuilt; otherwise points and blocks are cleared. A fresh highlight and helper
	/// are made each call.
	/// </summary>
	public void initialize(int mode = 0) { // mode 2 - restart without tutorial
		if(mode == 0) {
			hideIndicator();
		}
		data = Singleton<GameData>.Instance.initialize();
		calculateParams();

		if(Singleton<User>.Instance.doneTutorial == false && mode != 2) {
			Singleton<Tutorial>.Instance.activate(this);
			// The tutorial replaces the data just made with a different initialization before any
			// blocks load.
			data = Singleton<GameData>.Instance.initialize(4);
		}
		if(data.resumedGame) {
			loadFromSave();
			data.currentBlock = null;
			Singleton<Colors>.Instance.loadSet(data.shadesSet);
		} else {
			hud.resetPoints();
			removeAllBlocks();
			data.nextColor = 0;
		}
		if(Singleton<Tutorial>.Instance.on) {
			hud.pauseIconButton.gameObject.SetActive(false);
		}
		highlight = Instantiate(highlightObject);
		highlight.transform.SetParent(this.transform);
		helper = Instantiate(view);
		// Scales the helper to one column of the highlight's width, for example 0.25 with 4
		// columns.
		helper.transform.localScale = new Vector2(1f / Singleton<GameData>.Instance.columns, TopBarScale / 2);
		helper.transform.SetParent(highlight.transform);
		nextColumn = 0;
		isPaused = false;
		isPlaying = false;

		if(showedAdsOnce) {
			addBlackAd(ads.height * 2);
		}
    }

	/// <summary>
	/// Rebuilds data and metrics in place. The indicator is destroyed and is recreated later by
	/// showIndicator. The highlight and helper are rebuilt only if they already existed.
	/// </summary>
	public void reinitialize() {
		if(indicator != null) {
			Destroy(indicator.gameObject);
		}
		indicator = null;
		data = Singleton<GameData>.Instance.initialize();
		calculateParams();

		if(highlight != null) {
			Destroy(highlight.gameObject);
			highlight = null;
			highlight = Instantiate(highlightObject);
			highlight.transform.SetParent(this.transform);
		}
		if(helper != null) {
			Destroy(helper.gameObject);
			helper = null;
			helper = Instantiate(view);
			helper.transform.localScale = new Vector2(1f / Singleton<GameData>.Instance.columns, TopBarScale / 2);
			helper.transform.SetParent(highlight.transform);
		}
	}

	public void calculateParams() {
		// Block width is the screen width split into columns, and height is that width over the
		// golden ratio. For example, 5.625 / 4 = 1.406 wide and 0.869 tall, so 10 / 0.869 = 11.5
		// rounds to 12 rows.
		float width = ScreenWidth / data.columns;
		BlockSize = new Vector2(width, width / ((1f + Mathf.Sqrt(5f)) / 2f));
		rows = Mathf.RoundToInt(ScreenHeight / BlockSize.y);
	}

	/// <summary>
	/// Starts ads and play. The callback runs after the indicator is shown and before the first
	/// spawn. In the tutorial, color 0 and column 2 are fixed and the tutorial itself drives
	/// spawning.
	/// </summary>
	public void startGame(Action callback) {
		ads.start();
		isPlaying = true;
		calculateParams();
		data.saveable = true;
		if(isPaused) {
			resume();
		}
		ads.prepare();
		blocksFromLastMaxCombo = 0;

		if(Singleton<Tutorial>.Instance.on) {
			Singleton<Tutorial>.Instance.startTutorial();
			data.nextColor = 0;
			nextColumn = 2;
			showIndicator();
			if(callback != null) {
				callback();
			}

		} else {
			if(nextColumn == 0) { // first spawn
				nextColumn = UnityEngine.Random.Range(0, data.columns);
			}
			showIndicator();
			if(callback != null) {
				callback();
			}
			// A resumed game first resolves matches left in the saved stack; that chain ends in a
			// spawn or game over.
			if(data.resumedGame) {
				hud.updateDisplay();
				resumeSavedGame();

			} else {
				spawnBlock();
			}
			hud.startGame();
		}
    }

	/// <summary>
	/// Saves on every call, even when already paused, and always returns true.
	/// </summary>
	public bool pause() {  // returns if paused or not
		if(isPaused == false) {
			ads.pause();
			isPaused = true;
			showHighlight(false);
		}
		Singleton<GameData>.Instance.saveGame();
		return isPaused;
    }

	public bool canPause() {  // returns if can pause
		return true;
    }

	/// <summary>
	/// Restarts the match chain when no block is falling, because checkForMatchesBelow and
	/// removeRow stop the chain while paused.
	/// </summary>
	public bool resume() {
		if(isPaused == true) {
			ads.start();
			isPaused = false;
			if(data.currentBlock == null) {
				checkForAnyMatches();
			}
		}
		return isPaused;
	}

	/// <summary>
	/// Ends a run: the indicator slides away, saving is disabled, the user's game count is stored,
	/// and the HUD shows game over.
	/// </summary>
	public void finish() {
		hideIndicator(true);
		showHighlight(false);
		data.saveable = false;
		Singleton<User>.Instance.gamesPlayed++;
		Singleton<User>.Instance.save();
		isPlaying = false;
		hud.gameOver();
		if(data.pointLevel == 1) {
			Singleton<GameCenter>.Instance.addAchievement(GameCenter.SecretAchievement_DieOnLevelOne);
		}
	}

	/// <summary>
	/// Rebuilds Block objects from the saved stack data, skipping null entries. Each block is
	/// placed from its saved column and row and stopped so Update never moves it. The lists are
	/// wrapped into a new BlockStack.
	/// </summary>
	public void loadFromSave() {
		data.savedGame.read();
		calculateParams();
		List<List<Block>> columnsList = new List<List<Block>>(data.stackData.Count);
		foreach (List<BlockData> stackList in data.stackData) {
			List<Block> column = new List<Block> (20);
			if (stackList != null) {
				foreach (BlockData bd in stackList) {
					if (bd == null)
						continue;
					Block newBlock = Instantiate(blockObject);
					newBlock.sounds = sounds;
					newBlock.initialize(bd);
					newBlock.transform.position = new Vector2(Block.xFromColumn(newBlock.data.column), Block.yFromRow(newBlock.data.row));
					newBlock.stop();
					column.Add(newBlock);
					newBlock.transform.SetParent(this.transform);
				}
			}
			columnsList.Add(column);
		}
		data.stack = new BlockStack(columnsList);
		Singleton<Colors>.Instance.loadSet(data.shadesSet);
		hud.updateColors();
	}

	public void resumeSavedGame() {
		// Clears the flag before matching so later spawns are treated as a normal game, then
		// deletes the save.
		data.resumedGame = false;
		checkForAnyMatches();
		data.deleteSavedGame();
	}

	/// <summary>
	/// When an ad is due outside the tutorial, the ad is shown after one second and no block spawns
	/// here. Otherwise, with no falling block, combo and row counters are updated and the indicator
	/// shrinks to one column and slides to nextColumn. Its scale tween calls startBlock on
	/// completion.
	/// </summary>
	public void spawnBlock() {
		if(!Singleton<Tutorial>.Instance.on) {
			gesturesEnabled = true;
		}
		if(aboutToShowAd && !Singleton<Tutorial>.Instance.on) {
			aboutToShowAd = false;
			Invoke("showAd", 1);
		} else {
			if(!data.currentBlock) {
				// After a max combo the counter is 0, so the next spawn makes it 1 and the combo
				// streak survives; the second spawn makes it 2 and resets the streak.
				blocksFromLastMaxCombo++;
				if(blocksFromLastMaxCombo > 1) {
					data.countCombos = 0;
				}
				data.countRowsWithOneBlock = 0;
				int full = data.stack.fullRows();
				// Keeps the largest count of full rows seen since the screen was last cleared.
				data.countRowsFromClearScreen = full > data.countRowsFromClearScreen ? full : data.countRowsFromClearScreen;
				if(indicator == null) {
					showIndicator();
				}
				sounds.playTikkediForColor(data.nextColor);
				iTween.ScaleTo(indicator.gameObject, iTween.Hash("x", (1f / data.columns), "time", 0.5f, "easeType", "easeOutSine", "oncompletetarget", gameObject, "oncomplete", "startBlock"));
				iTween.MoveTo(indicator.gameObject, iTween.Hash("x", Block.xFromColumn(nextColumn), "time", 0.45f, "easeType", "easeOutSine"));
			}
		}
    }

	/// <summary>
	/// Creates the falling block from the indicator's color and column, then picks the next color
	/// and column and fades the indicator back in. The tutorial keeps color 0 and column 2 and
	/// waits 0.7 s before showing instructions.
	/// </summary>
	IEnumerator startBlock() {
		indicator.setAlpha(0);
		Block block = Instantiate(blockObject);
		block.sounds = sounds;
		block.transform.parent = this.transform;
		block.initialize(BlockSize, data.nextColor, this.nextColumn);
		data.currentBlock = block;
		lastBlock = block;

		if(Singleton<Tutorial>.Instance.on) {
			data.nextColor = 0;
			nextColumn = 2;
			yield return new WaitForSeconds(0.7f);
			Singleton<Tutorial>.Instance.instructions();
		} else {
			data.nextColor = Singleton<Colors>.Instance.randomColor();
			nextColumn = UnityEngine.Random.Range(0, data.columns);
		}
		showIndicator(true);
		sounds.playDropForColor(block.data.code);
	}

	/// <summary>
	/// Lazily creates a full-width bar at the top edge, height TopBarScale, in the next color. When
	/// animated, it starts transparent and tweens toward its color after 0.5 s.
	/// </summary>
	public void showIndicator(bool animated = false) {
		if(indicator == null) {
			indicator = Instantiate(view);
			indicator.transform.parent = transform.parent;
		}
		indicator.setColor(Singleton<Colors>.Instance.shade(data.nextColor));
		indicator.transform.localScale = new Vector2(1, TopBarScale);
		indicator.setCenter(0, ScreenHeight / 2, 0);
		indicator.setAlpha(animated ? 0 : 1);
		if(animated) {
			float delay = 0.5f;
			iTween.ColorTo(indicator.gameObject, iTween.Hash("color", indicator.color, "time", 0.3f, "delay", delay, "easeType", "easeInSine"));
		}
	}

	public void hideIndicator(bool animated = false) {
		if(indicator != null) {
			// Stops running tweens so an unfinished spawn tween cannot pull the bar back. The bar
			// then moves up one world unit, off screen.
			iTween.Stop(indicator.gameObject);
			if(animated) {
				iTween.MoveTo(indicator.gameObject, iTween.Hash("y", indicator.transform.position.y + 1, "time", 0.1f, "easeType", "easeInSine"));
			} else {
				indicator.setPosition(0, indicator.transform.position.y + 1, 0);
			}
		}
	}

	/// <summary>
	/// Places a block straight into a given cell and the stack, without falling.
	/// </summary>
	public void addBlock(int rowNumber, int columnNumber, int colorIndex) {
		Block block = Instantiate(blockObject);
		block.sounds = sounds;
		block.initialize(Board.BlockSize, colorIndex, columnNumber);
		block.data.row = rowNumber;
		block.transform.position = new Vector2(Block.xFromColumn(columnNumber), Block.yFromRow(rowNumber));
		block.transform.parent = this.transform;
		data.stack.addBlock(block);
	}

	// MOBILE CONTROLS
	void Update() {  // controls
		if(data != null && !isPaused && data.currentBlock != null) {
			// block automation
			if(data.currentBlock.isMoving == false) {  // currentBlock is not moving because its animating placement into slot
				if((Singleton<Tutorial>.Instance.on && !Singleton<Tutorial>.Instance.hold) || !Singleton<Tutorial>.Instance.on) {
					// speed is the distance per frame, one block height divided by pace. For
					// example, 0.869 / 30 gives 0.029 per frame; acceleration multiplies pace by
					// the block's paceScale.
					float pace = data.currentBlock.isAccelerated ? (data.currentPace * data.currentBlock.paceScale) : data.currentPace;
					float speed = Board.BlockSize.y / pace;
					// Bottom edge of the block after this step, measured above the banner space.
					// The row under that edge is checked for an occupant.
					float nextBlockBaseEdge = data.currentBlock.transform.position.y - bottomSpacing - Board.BlockSize.y / 2 - (speed);
					int nextBlockBaseRow = Block.rowFromY(nextBlockBaseEdge);
					Block blockBelow = data.stack.blockInColumnAndRow(data.currentBlock.data.column, nextBlockBaseRow);

					// falling or stopping
					if(nextBlockBaseEdge > -Board.ScreenHeight / 2 - Board.BlockSize.y / 2 && blockBelow == null) {
						data.currentBlock.transform.position = new Vector2(data.currentBlock.transform.position.x, data.currentBlock.transform.position.y - (speed));
					} else {
						// Snaps onto the top of the column. Block count minus one plus one equals
						// the count, so 3 blocks land the new block in row 3.
						int rowNumber = availableRowInColumn(data.currentBlock.data.column) + 1;
						data.currentBlock.transform.position = new Vector2(data.currentBlock.transform.position.x, Block.yFromRow(rowNumber));
						stoppedBlock(data.currentBlock);
					}
				}
			}
			// touch controls
			if(gesturesEnabled) {
				if(Input.touchCount > 0) {
					Touch touch = Input.GetTouch(0);
					if(!hud.pressedPauseIconButton(touch.position)) {
						touchPoint = Camera.main.ScreenToWorldPoint(touch.position);
						if(touch.phase == TouchPhase.Began) {
							movedSinceFirstTouch = false;
							swiped = false;
							initialPoint = touchPoint;
							// Timestamp of the press, used by the Stationary branch's 100 ms hold
							// threshold.
							startOfTouch = DateTime.Now;
						} else if(touch.phase == TouchPhase.Ended) {
							showHighlight(false);
							if(stationary) {
								stationary = false;
								showHighlight(true, touchPoint.x);
								// The landing step above can set currentBlock to null in this same
								// frame. Any exception is printed and Update continues.
								try {
									// Negating the flag makes true the argument only for the first
									// column change of a touch.
									data.currentBlock.setColumnToX(touchPoint.x, !movedSinceFirstTouch);
									movedSinceFirstTouch = true;
								} catch(Exception e) {
									print(e);
								}
							}
						} else if(touch.phase == TouchPhase.Stationary) {
							stationary = true;
							TimeSpan span = DateTime.Now - startOfTouch;
							int ms = Math.Abs((int)span.TotalMilliseconds);
							// A finger held still longer than 100 ms pulls the block to its
							// column. Shorter holds do nothing until release.
							if(ms > 100) {
								showHighlight(true, touchPoint.x);
								try {
									data.currentBlock.setColumnToX(touchPoint.x, !movedSinceFirstTouch);
									movedSinceFirstTouch = true;
								} catch(Exception e) {
									print(e);
								}
							}
						} else if(touch.phase == TouchPhase.Moved) {
							stationary = false;
							// A drag follows the finger horizontally unless swipedDown treats it
							// as a downward swipe.
							if(!swiped && !swipedDown()) {
								showHighlight(true, touchPoint.x);
								try {
									if(data.currentBlock != null) {
										data.currentBlock.setColumnToX(touchPoint.x, !movedSinceFirstTouch);
										movedSinceFirstTouch = true;
									}
								} catch(Exception e) {
									print(e);
								}
							}
						}
					}
				} else if(Input.GetMouseButton(0)) {
					if(!hud.pressedPauseIconButton(Input.mousePosition)) {
						touchPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
						if(Input.GetMouseButtonDown(0)) {
							movedSinceFirstTouch = false;
							swiped = false;
							initialPoint = touchPoint;
						} else {
							if(!swiped && !swipedDown()) {
								// Mouse drags follow only while horizontal travel is at least the
								// vertical travel.
								if(Mathf.Abs(initialPoint.x - touchPoint.x) >= Mathf.Abs(initialPoint.y - touchPoint.y)) {
									showHighlight(true, touchPoint.x);
									try {
										data.currentBlock.setColumnToX(touchPoint.x, !movedSinceFirstTouch);
										movedSinceFirstTouch = true;
									} catch(Exception e) {
										print(e);
									}
								}
							}
						}
					}
				// KEYBOARD CONTROLS
				} else if(Input.GetKey(KeyCode.LeftArrow)) {
					if(data.currentBlock != null) {
						data.currentBlock.moveLeft();
					}
				} else if(Input.GetKey(KeyCode.RightArrow)) {
					if(data.currentBlock != null) {
						data.currentBlock.moveRight();
					}
				} else if(Input.GetKeyDown(KeyCode.DownArrow)) {
					if(data.currentBlock != null) {
						data.currentBlock.accelerate(0.25f);
					}
				} else if(Input.GetKeyUp(KeyCode.DownArrow)) {
					if(data.currentBlock != null) {
						data.currentBlock.deaccelerate(0.25f);
					}
				} else {
					showHighlight(false);
				}
			}
		}
    }

	void showAd() {
		// Once the ad closes, the HUD pauses the game.
		ads.show(() => {
			hud.pauseGame(animated: true);
		});
	}

	/// <summary>
	/// A swipe counts when it moves down more than sideways. Above 0.5 units it accelerates the
	/// block and zeroes initialPoint, which stops further checks for that touch; from 0.1 to 0.5 it
	/// only suppresses horizontal following. For example, a move from (1,3) to (1.1,2.3) gives dy
	/// 0.7 and dx 0.1, so the block accelerates.
	/// </summary>
	bool swipedDown() {
		float distance = Mathf.Abs(initialPoint.y - touchPoint.y);
		if(initialPoint.y > touchPoint.y && initialPoint != Vector2.zero && Mathf.Abs(initialPoint.x - touchPoint.x) < distance) {
			if(distance > 0.5f) {
				swiped = true;
				data.currentBlock.accelerate(0.25f);
				initialPoint = Vector2.zero;
				return true;
			} else if(distance > 0.1f) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Lazily creates the highlight and helper when enabling. The highlight goes to the bottom of
	/// the snapped column. The helper goes one block height above that column's top row, which is
	/// row 0 when the column is empty, and shows the falling block's shade.
	/// </summary>
	public void showHighlight(bool enabled, float xPos = 0) {
		if(highlight == null && !enabled) {
			return;
		}
		if(highlight == null && enabled) {
			highlight = Instantiate(highlightObject);
		}
		if(helper == null && enabled) {
			helper = Instantiate(view);
			helper.transform.localScale = new Vector2(1f / Singleton<GameData>.Instance.columns, TopBarScale / 2);
			helper.transform.parent = highlight.transform;
		}
		highlight.GetComponent<Renderer>().enabled = enabled;
		helper.GetComponent<Renderer>().enabled = enabled;
		if(enabled) {
			highlight.transform.position = new Vector3(Block.xFromColumn(Block.columnFromX(xPos)), -ScreenHeight / 2, 11);

			if(Singleton<GameData>.Instance.currentBlock != null) {
				int row = availableRowInColumn(Block.columnFromX(xPos));
				helper.transform.position = new Vector3(Block.xFromColumn(Block.columnFromX(xPos)), Block.yFromRow(row) + Board.BlockSize.y, 10);
				helper.setColor(Singleton<Colors>.Instance.shade(Singleton<GameData>.Instance.currentBlock.data.code));
			}
		}
	}

	/// <summary>
	/// Stops the block and adds it to the stack, then clears currentBlock so Update stops moving
	/// it. A lower-coded or top-colored block below gives the upgraded sound, and equal codes play
	/// nothing.
	/// </summary>
	void stoppedBlock(Block block) {
		showHighlight(false);
		block.stop();
		data.stack.addBlock(block);
		addPoints(data.pointsPerBlock);
		data.currentBlock = null;
		// sounds
		if(block.data.row == 0) {
			sounds.playStop(upgraded:true);
		} else if(block.data.row > 0) {
			Block bottomBlock = data.stack.blockInColumnAndRow(block.data.column, block.data.row - 1);
			int bottomBlockColor = bottomBlock.data.code;
			int currentBlockColor = block.data.code;
			if(bottomBlockColor < currentBlockColor || Singleton<Colors>.Instance.isTopColor(block.data.code)) {
				sounds.playStop(upgraded:true);
			} else if(currentBlockColor < bottomBlockColor) {
				sounds.playStop(upgraded:false);
			}
		}

		checkForMatchesBelow(block, connect:true, check:false);
	}

	/// <summary>
	/// With connect set and not paused, a match runs now and, after the merge animation, checks the
	/// same block against its new lower neighbour; no match falls through to the full-row check.
	/// With check set, the merge is returned for checkForAnyMatches. The lower block leaves the
	/// stack at once but is destroyed only after the animation.
	/// </summary>
	Action checkForMatchesBelow(Block block, bool connect, bool check) {
		Block blockBelow = data.stack.blockInColumnAndRow(block.data.column, block.data.row - 1);
		if(blockBelow == null) {
			if(isPaused == false && connect) {
				checkForFullRow();
			}
			return null;
		}
		bool same = Singleton<Colors>.Instance.areTheSameColor(block.data.code, blockBelow.data.code);
		bool blockIsOnTop = Singleton<Colors>.Instance.hasNextColor(block.data.code) == false;
		if(block.data.row > 0 && blockBelow != null && same && !blockIsOnTop) {
				Action action = () => {
				data.stack.removeBlock(blockBelow);
				blockBelow.shouldBeRemoved = true;
				Action doAction = () => {
					blockBelow.remove();
					// Points are rounded up to a power of two. For example, 3 connections at 10
					// points per block gives 30, which becomes 32.
					int points = Mathf.NextPowerOfTwo(block.connections * data.pointsPerBlock);
					addPoints(points);
					combo(block.connections);
				};
				if(check) {
					doAction = () => {
						blockBelow.remove();
						int points = Mathf.NextPowerOfTwo(block.connections * data.pointsPerBlock);
						addPoints(points);
						combo(block.connections);
						// The last concurrent merge to finish rescans the board.
						concurrentBlocksCount--;
						if(concurrentBlocksCount == 0) {
							checkForAnyMatches();
						}
					};
				} else if(connect) {
					doAction = () => {
						blockBelow.remove();
						int points = Mathf.NextPowerOfTwo(block.connections * data.pointsPerBlock);
						addPoints(points);
						combo(block.connections);
						checkForMatchesBelow(block, connect:true, check:false);
					};
				}
				block.connect(blockBelow, actionOnCompletion:doAction);
			};
			if(isPaused == false && connect) {
				action();
				return null;
			} else {
				return action;
			}
		} else if(isPaused == false && connect) {
			checkForFullRow();
			return null;
		} else {
			return null;
		}
	}

	/// <summary>
	/// Four connections counts as a max combo. Two max combos in a row earn an achievement, and any
	/// smaller combo breaks the streak.
	/// </summary>
	void combo(int connections) {
		if(connections == 4) {
			blocksFromLastMaxCombo = 0;
			data.countCombos++;
			Singleton<GameCenter>.Instance.addAchievement(GameCenter.Achievement_MaxCombo);
			if(data.countCombos > 1) {
				Singleton<GameCenter>.Instance.addAchievement(GameCenter.Achievement_2MaxCombos);
			}
		} else {
			data.countCombos = 0;
		}
	}

	/// <summary>
	/// Scans rows from the bottom. Only merges from the lowest row that has any are started, and
	/// higher rows wait for the rescan those merges trigger. With no merges, the full-row check
	/// runs, except in the tutorial.
	/// </summary>
	void checkForAnyMatches() {
		concurrentBlocksCount = 0;
		List<Action> actions = new List<Action>(data.columns);
		for(int row = 0; row < Board.rows; row++) {
			for(int col = 0; col < data.columns; col++) {
				Block block = data.stack.blockInColumnAndRow(col, row);
				if(block != null) {
					Action action = checkForMatchesBelow(block, connect:false, check:true);
					if(action != null) {
						concurrentBlocksCount++;
						actions.Add(action);
					}
				}
			}
			if(actions.Count > 0) {
				foreach(Action action in actions) {
					action();
				}
				return;
			}
		}
		if(!Singleton<Tutorial>.Instance.on) {
			checkForFullRow();
		}
	}

	void checkForFullRow() {
		int full = 0;
		// A row is full when every column holds a block with the same code as column 0. For
		// example, codes 2,2,2,2 pass, while 2,2,3,2 stop at column 2. Only the lowest full row is
		// removed per call.
		for(int row = 0; row < Board.rows; row++) {
			int count = 0;
			int prevColor = 0;
			for(int col = 0; col < data.columns; col++) {
				Block block = data.stack.blockInColumnAndRow(col, row);
				if(block != null) {
					if(col == 0) {
						prevColor = block.data.code;
					}
					if(block.data.code == prevColor) { // same as first block
						count++;
					} else {
						break;
					}
				} else {
					break;
				}
			}
			if(count == data.columns) { // count in each row
				full++;
				removeRow(row);
				addPoints(data.pointsPerRow);
				break;
			}
		}
		// When nothing was removed, the game ends if the last block's top passes the screen's top
		// edge; otherwise the next block spawns. A removal continues the chain through removeRow's
		// callbacks instead.
		if(full == 0) {
			if(lastBlock != null) {
				if(lastBlock.transform.position.y + Board.BlockSize.y > Board.ScreenHeight / 2) {
					finish();
				} else {
					spawnBlock();
				}
			} else {
				spawnBlock();
			}
		}
	}

	/// <summary>
	/// Removes the row's blocks from the stack before animating them. The callback that continues
	/// the chain goes on the last column's removal when nothing is above the row, or else on the
	/// last bounce of the blocks above. The achievement counters are updated here too.
	/// </summary>
	void removeRow(int rowNumber) {
		if(isPaused == false) {
			List<Action> actions = new List<Action>(data.columns);
			List<Block> blocksAbove = data.stack.blocksAboveRow(rowNumber);
			for(int col = 0; col < data.columns; col++) {
				Block block = data.stack.blockInColumnAndRow(col, rowNumber);
				data.stack.removeBlock(block);

				Action action = block.removeWithCompletion(() => {
					block.remove();
				});
				// Replaces the plain removal for this last column so only the version that rescans
				// is queued.
				if(col == data.columns - 1 && blocksAbove.Count == 0) {
					action = block.removeWithCompletion(() => {
						block.remove();
						checkForAnyMatches();
						if(Singleton<Tutorial>.Instance.on) {
							Invoke("tutorialSuccess", 0.2f);
						}
					});
				}
				actions.Add(action);
			}
			if(blocksAbove.Count > 0) {
				int i = 0;
				foreach(Block block in blocksAbove) {
					i++;
					if(i == blocksAbove.Count) {
						Action action = block.bounceDownWithCompletion(() => {
							checkForAnyMatches();
						});
						actions.Add(action);
					} else {
						Action action = block.bounceDownWithCompletion(null);
						actions.Add(action);
					}
				}
			}
			foreach(Action action in actions) {
				action();
			}
			Singleton<GameCenter>.Instance.addAchievement(GameCenter.Achievement_FirstRow);
			if(data.stack.isEmpty()) {
				data.countClearScreen++;
				if(data.countRowsFromClearScreen >= 5) {
					Singleton<GameCenter>.Instance.addAchievement(GameCenter.Achievement_ClearedScreenFrom5);
				} else if(data.countRowsFromClearScreen >= 3) {
					Singleton<GameCenter>.Instance.addAchievement(GameCenter.Achievement_ClearedScreenFrom3);
				}
				if(data.countClearScreen == 3) {
					Singleton<GameCenter>.Instance.addAchievement(GameCenter.Achievement_ClearedScreen3Times);
				}
				data.countRowsFromClearScreen = 0;
			}
			// This counter is reset at each spawn, so it counts rows cleared by a single block.
			data.countRowsWithOneBlock++;
			if(data.countRowsWithOneBlock == 2) {
				Singleton<GameCenter>.Instance.addAchievement(GameCenter.Achievement_Cleared2RowsWithOneBlock);
			}
			if(data.countRowsWithOneBlock == 3) {
				Singleton<GameCenter>.Instance.addAchievement(GameCenter.Achievement_Cleared3RowsWithOneBlock);
			}
		}
	}

	/// <summary>
	/// Index of the column's top block, or -1 when the column is empty.
	/// </summary>
	int availableRowInColumn(int columnNumber) {
		List<Block> column = data.stack.column(columnNumber);
		return column.Count - 1;
	}

	void addPoints(int points) {
		hud.addPoints(points);
	}

	/// <summary>
	/// Dividing pace speeds the fall. For example, pace 30 with an increase of 0.1 becomes 27.27.
	/// Pace stops changing at the user's max level. The game is saved now unless an ad is due.
	/// </summary>
	public void leveledUp() {
		aboutToShowAd = ads.shouldShow();
		if(data.pointLevel < Singleton<User>.Instance.maxLevel) {
			data.currentPace = data.currentPace / (1 + data.paceIncrease);
		}
		if(!aboutToShowAd) {
			Singleton<GameData>.Instance.saveGame(false);
		}

		Singleton<GameCenter>.Instance.addAchievement(GameCenter.Achievement_FirstLevelUp);
		// Any column count other than 3 or 5 uses the 4-column achievements.
		switch(data.columns) {
			case 3:
				if(data.pointLevel >= 10) {
					Singleton<GameCenter>.Instance.addAchievement(GameCenter.Achievement_ReachedLevel10Columns3);
				}
				if(data.pointLevel >= 20) {
					Singleton<GameCenter>.Instance.addAchievement(GameCenter.Achievement_ReachedLevel20Columns3);
				}
				break;
			case 5:
				if(data.pointLevel >= 10) {
					Singleton<GameCenter>.Instance.addAchievement(GameCenter.Achievement_ReachedLevel10Columns5);
				}
				if(data.pointLevel >= 20) {
					Singleton<GameCenter>.Instance.addAchievement(GameCenter.Achievement_ReachedLevel20Columns5);
				}
				break;
			default:
				if(data.pointLevel >= 10) {
					Singleton<GameCenter>.Instance.addAchievement(GameCenter.Achievement_ReachedLevel10Columns4);
				}
				if(data.pointLevel >= 20) {
					Singleton<GameCenter>.Instance.addAchievement(GameCenter.Achievement_ReachedLevel20Columns4);
				}
				break;
		}
	}

	/* TUTORIAL */
	public void pauseTutorial() {
		if(data.currentBlock != null) {
			data.currentBlock.removeAnimation();
		}
	}
	public void resumeTutorial() {
		data.currentBlock.accelerate(0.4f);
	}
	/// <summary>
	/// Reports success and advances the tutorial 1.1 s later.
	/// </summary>
	public void tutorialSuccess() {
		Singleton<Tutorial>.Instance.success();
		Invoke("tutorialNextStep", 1.1f);
	}
	public void tutorialNextStep() {
		Singleton<Tutorial>.Instance.nextStep();
	}

	public void updateColors() {
		if(indicator != null) {
			indicator.setColor(Singleton<Colors>.Instance.shade(0));
		}
	}

	public void removeAllBlocks() {
		// Destroy takes effect at the end of the frame, so childCount stays fixed and the loop
		// reaches every child.
		for(int i = 0; i < transform.childCount; i++) {
			Transform child = transform.GetChild(i);
			Destroy(child.gameObject);
		}
		if(indicator != null) {
			Destroy(indicator.gameObject);
			indicator = null;
		}
		if(data != null) {
			data.currentBlock = null;
		}
		if(blackAd != null) {
			blackAd.transform.SetParent(null);
			blackAd = null;
		}
	}

	void close() {
		if(data != null) {
			data.currentBlock = null;
			data.stack = null;
		}
		Destroy(this.gameObject);
	}

	/// <summary>
	/// Converts the banner's pixel height to world units. While a banner is visible, the board and
	/// each stacked block move up half that height and bottomSpacing reserves it; hiding reverses
	/// both.
	/// </summary>
	public void updateForBannerAd(float height, bool visible) {
		float newHeight = ScreenToWorld(height);
		Vector2 pos = transform.position;
		if(visible) {
			showedAdsOnce = true;
			addBlackAd(height);
			pos.y += newHeight / 2;
			bottomSpacing = newHeight;
			data.stack.performOnEachBlock((block) => {
				block.transform.position = new Vector2(block.transform.position.x, block.transform.position.y + newHeight / 2);
			});

		} else {
			if(blackAd != null) {
				blackAd.transform.SetParent(null);
			}
			pos.y = 0;
			bottomSpacing = 0;

			data.stack.performOnEachBlock((block) => {
				block.transform.position = new Vector2(block.transform.position.x, block.transform.position.y - newHeight / 2);
			});
		}
		transform.position = pos;
	}

	/// <summary>
	/// Acts only when ads are on and the user shows banners. The bar is created once, spans the
	/// bottom edge, and is scaled from the banner's share of the canvas height. It is re-parented
	/// to the board on every call.
	/// </summary>
	public void addBlackAd(float height) {
		if(!ads.adsOff) {
			if(Singleton<User>.Instance.adsShowingBanners == true) {
				if(blackAd == null) {
					blackAd = Instantiate(view);
					blackAd.setSize(10, Board.ScreenHeight * (height / hud.canvas.pixelRect.size.y));
					blackAd.setCenter(0f, - Board.ScreenHeight / 2, 0);
					blackAd.setColor(Color.black);
				}
				blackAd.transform.SetParent(this.transform);
			}
		}
	}

	/// <summary>
	/// Scales a pixel length by the canvas height onto the camera's world height. For example, 150
	/// px of 1920 with orthographic size 5 gives 0.78125.
	/// </summary>
	public float ScreenToWorld(float value) {
		float percentage = value / hud.canvas.pixelRect.size.y;
		float camHeight = Camera.main.orthographicSize * 2;
		return camHeight * percentage;
	}
}
