/*
 * Player counters kept as ObscuredInt, so the plain values are not stored in memory.
 */
using CodeStage.AntiCheat.ObscuredTypes;

public class Stats {
	public ObscuredInt win;
	public ObscuredInt game;

	public ObscuredInt finish;

	public Stats(int win, int game, int finish) {
		this.win = win;
		this.game = game;
		this.finish = finish;
	}
}
