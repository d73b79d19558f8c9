//The number of each direction is stored in saved records
public enum Direction{
	Up,
	Down,
	Left,
	Right
}
