/// <summary>
/// The level sets, in the order that LEVELS keeps them: main 0, tetris 1, puzzle 2, memory 3.
/// </summary>
public enum GameType
{
	MAIN,
	TETRIS,
	PUZZLE,
	MEMORY
};
