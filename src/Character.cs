using System.Collections.Generic;

///<summary>
///A piece of the board: its letter in map.txt and the cells it covers
///</summary>
public class Character{
	public char letter;
	public List<Point2> cells = new List<Point2>();
}
