public struct Point2{
	public int x;
	public int y;

	public Point2(int x,int y){
		this.x = x;
		this.y = y;
	}

	public static readonly Point2 zero = new Point2(0,0);
	public static readonly Point2 up = new Point2(0,1);
	public static readonly Point2 down = new Point2(0,-1);
	public static readonly Point2 left = new Point2(-1,0);
	public static readonly Point2 right = new Point2(1,0);

	public static Point2 operator +(Point2 a,Point2 b){
		return new Point2(a.x + b.x,a.y + b.y);
	}
	public static bool operator ==(Point2 a,Point2 b){
		return a.x == b.x && a.y == b.y;
	}
	public static bool operator !=(Point2 a,Point2 b){
		return !(a == b);
	}
	public override bool Equals(object obj){
		return obj is Point2 && (Point2)obj == this;
	}
	public override int GetHashCode(){
		return x * 31 + y;
	}
}
