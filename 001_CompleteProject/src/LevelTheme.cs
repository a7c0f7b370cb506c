/// <summary>
/// A level's look: LevelBuilder loads its obstacles and atlas from the folder of that world. Level
/// JSON keeps it as an integer ("lt").
/// </summary>
public enum LevelTheme
{
	EGYTP,
	CHINA,
	PIRATE,
	PREHISTORIC,
	PRESENT
}
