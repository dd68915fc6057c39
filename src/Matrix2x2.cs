/*
 * A mutable 2x2 float matrix that rotates Unity Vector2 values in 90-degree steps and mirrors
 * them. The Set methods overwrite all four entries. FlipVertical and FlipHorizontal instead negate
 * one row of the current values. The operators forward to MultVector2Left, MultVector2Right and
 * Mult, so m*v and v*m give different results.
 */
using UnityEngine;

public class Matrix2x2  {
	
	/// <summary>
	/// Indexed as [row,column] and public, so other code can read or change entries directly.
	/// </summary>
	public float[,] val = new float[2,2];
	
	public Matrix2x2 (){
		SetIdentity();
	}
	
	public void CopyFrom(Matrix2x2 other){
		val[0,0] = other.val[0,0];
		val[0,1] = other.val[0,1];
		val[1,0] = other.val[1,0];
		val[1,1] = other.val[1,1];
	}
	
	public void SetIdentity(){
		val[0,0] = 1;
		val[0,1] = 0;
		val[1,0] = 0;
		val[1,1] = 1;
	}
	
	public void SetRotate0(){
		SetIdentity();
	}
	
	public void SetRotate90(){
		val[0,0] = 0;
		val[0,1] = 1;
		val[1,0] = -1;
		val[1,1] = 0;
	}	
	
	public void SetRotate180(){
		val[0,0] = -1;
		val[0,1] = 0;
		val[1,0] =  0;
		val[1,1] = -1;
	}
	
	public void SetRotate270(){
		val[0,0] =  0;
		val[0,1] = -1;
		val[1,0] =  1;
		val[1,1] =  0;
	}

	public void SetFlipVertical(){
		val[0,0] =  1;
		val[0,1] =  0;
		val[1,0] =  0;
		val[1,1] = -1;
	}
	
	public void SetFlipHorizontal(){
		val[0,0] = -1;
		val[0,1] =  0;
		val[1,0] =  0;
		val[1,1] =  1;
	}
	
	/// <summary>
	/// Negates the second row in place, so the y of each m*v result is mirrored.
	/// </summary>
	public void FlipVertical(){
		val[1,0] = -val[1,0];
		val[1,1] = -val[1,1];
	}
	
	public void FlipHorizontal(){
		val[0,0] = -val[0,0];
		val[0,1] = -val[0,1];
	}

	public Vector2 MultVector2Left( Vector2 v ){
		return new Vector2( val[0,0]*v.x+val[0,1]*v.y, val[1,0]*v.x+val[1,1]*v.y);
	}
	
	/// <summary>
	/// Treats v as a row vector, which is the same as applying the transpose. After SetRotate90,
	/// (1,0) becomes (0,1) here but (0,-1) through MultVector2Left.
	/// </summary>
	public Vector2 MultVector2Right( Vector2 v ){
		return new Vector2( val[0,0]*v.x+val[1,0]*v.y, val[0,1]*v.x+val[1,1]*v.y);
	}
	
	public Matrix2x2 Mult( Matrix2x2 other ){
		// Writes into a new instance, so neither operand changes.
		Matrix2x2 rv = new Matrix2x2();
		rv.val[0,0] = this.val[0,0]*other.val[0,0] + this.val[0,1]*other.val[1,0];
		rv.val[0,1] = this.val[0,0]*other.val[0,1] + this.val[0,1]*other.val[1,1];
		rv.val[1,0] = this.val[1,0]*other.val[0,0] + this.val[1,1]*other.val[1,0];
		rv.val[1,1] = this.val[1,0]*other.val[0,1] + this.val[1,1]*other.val[1,1];
		return rv;
	}
	
	public static Vector2 operator *( Vector2 v, Matrix2x2 m ){
		return m.MultVector2Right(v);
	}
	
	public static Vector2 operator *( Matrix2x2 m, Vector2 v ){
		return m.MultVector2Left(v);
	}
	
	public static Matrix2x2 operator *( Matrix2x2 m1, Matrix2x2 m2 ){
		return m1.Mult(m2);
	}

}
