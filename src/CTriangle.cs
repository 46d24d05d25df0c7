/*
 * Stores three 3D points set together by Add3Points; GetPoints returns a new three-element array,
 * so replacing its entries never changes the stored points.
 */
namespace LORDETRA {
internal class CTriangle
{

	private modMain.Point3D[] Points;

	public CTriangle() {
		Points = new modMain.Point3D[3];
    }

    internal modMain.Point3D[] GetPoints() {
        modMain.Point3D[] copy = new modMain.Point3D[3];
        for (int i = 0; i <= 2; i++) {
            copy[i] = Points[i];
        }

        return copy;
    }

    internal void Add3Points(ref modMain.Point3D P1, ref modMain.Point3D P2, ref modMain.Point3D P3) {
        Points[0] = P1;
        Points[1] = P2;
        Points[2] = P3;
    }

}
}
