using System;
using System.Linq;
using Autodesk.Civil.DatabaseServices;
using Xunit;

public class PointTests
{
    /// <summary>
    /// P1 and P2 are 10 apart in plan with 1 of rise, a 10% grade.
    /// </summary>
    const string P1 = "10\tCogoPoint\tPointNumber=1\tEasting=0\tNorthing=0\tElevation=10";
    const string P2 = "11\tCogoPoint\tPointNumber=2\tEasting=10\tNorthing=0\tElevation=11";

    [Fact]
    public void InterpolateMakesPointsOnTheGradeFromTheFirstPoint()
    {
        var doc = Cad.Open(P1, P2);
        // After picking points 10 and 11, two positions are placed, and the empty answer ends the
        // loop.
        string output = Cad.Run(() => new PointInterpolate.Commands().cmdCogoPointInterpolate(), "10", "11", "5,0", "20,7", "");
        var made = doc.Entities<CogoPoint>().Skip(2).ToArray();
        Assert.Equal(2, made.Length);
        // 5 from P1 at 10% gives 10 + 0.5 = 10.5.
        Assert.Equal(10.5, made[0].Elevation, 6);
        // Distance is taken in plan from P1: √(20²+7²) ≈ 21.19, so about 12.119, past P2.
        Assert.Equal(10 + Math.Sqrt(20 * 20 + 7 * 7) * 0.1, made[1].Elevation, 5);
        // New numbers continue after the highest existing number, 2.
        Assert.Equal(new[] { "3", "4" }, made.Select(p => p.PointName));
        Assert.All(made, p => Assert.Equal("Interpol", p.RawDescription));
        Assert.Contains("Slope: 10%", output);
        Assert.Contains("'Ny markpunkt' not definition", output);
        Assert.Contains("Cancel", output);
    }

    [Fact]
    public void InterpolateFallsBeyondTheFirstPointAndNumbersPast32767()
    {
        var doc = Cad.Open(P1, P2.Replace("PointNumber=2", "PointNumber=40000"));
        // −5,0 lies on the far side of P1 from P2, so the grade gives 10 − 0.5 = 9.5.
        Cad.Run(() => new PointInterpolate.Commands().cmdCogoPointInterpolate(), "10", "11", "-5,0", "");
        CogoPoint made = doc.Entities<CogoPoint>().Last();
        Assert.Equal(9.5, made.Elevation, 6);
        // 40000 exceeds a 16-bit signed range, and numbering must still reach 40001.
        Assert.Equal("40001", made.PointName);
    }

    [Fact]
    public void InterpolateEndsOnACancelledPickAndAppliesStylesThatExist()
    {
        var doc = Cad.Open(P1, P2, "20\tPointStyle\tName=Ny markpunkt", "21\tLabelStyle\tName=Punkt- Höjd_höger");
        Cad.Run(() => new PointInterpolate.Commands().cmdCogoPointInterpolate(), "");
        Assert.Equal(2, doc.Entities<CogoPoint>().Length);

        string output = Cad.Run(() => new PointInterpolate.Commands().cmdCogoPointInterpolate(), "10", "11", "5,0", "");
        CogoPoint made = doc.Entities<CogoPoint>().Last();
        // Handles 20 and 21 are the styles named in the drawing.
        Assert.Equal(20, made.StyleId.Handle);
        Assert.Equal(21, made.LabelStyleId.Handle);
        Assert.DoesNotContain("not definition", output);
    }

    [Fact]
    public void MeasurePolylineInTheHostPlacesAPointEveryTenMetres()
    {
        // A 25-long polyline with a point every 10 gives points at 0, 10 and 20.
        string path = Cad.Open("10\tPolyline3d\tVertices=0,0,0;25,0,0", P2).Name;
        string output = Cad.Run(() => Host.Program.Main(new[] { path, typeof(PointMeasurePolyline.Commands).Assembly.Location }),
            "xpointmeaspoly", "10 11", "QSAVE");
        Assert.Contains("1 found", output);
        var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Open(path);
        var made = doc.Entities<CogoPoint>().Skip(1).ToArray();
        Assert.Equal(new[] { 0.0, 10, 20 }, made.Select(p => p.Easting));
        Assert.All(made, p => Assert.Equal(2 * Math.PI, p.LabelRotation, 6));
        // Each label sits at northing 50 above its own easting.
        Assert.All(made, p => Assert.Equal(new Autodesk.AutoCAD.Geometry.Point3d(p.Easting, 50, 0), p.LabelLocation));
        Assert.Equal(new[] { "3", "4", "5" }, made.Select(p => p.PointName));
    }

    [Fact]
    public void MeasurePolylinePlacesLabelsBesideTheirPointsUnderAMovedUcs()
    {
        var doc = Cad.Open("10\tPolyline3d\tVertices=0,0,0;25,0,0");
        // The UCS is shifted 100 along X, and labels must still sit beside their points in world
        // coordinates.
        doc.Editor.CurrentUserCoordinateSystem = new Autodesk.AutoCAD.Geometry.Matrix3d(new double[] { 1, 0, 0, 100, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });
        Cad.Run(() => new PointMeasurePolyline.Commands().cmdPointMeasurePolyline(), "10");
        Assert.All(doc.Entities<CogoPoint>(), p => Assert.Equal(new Autodesk.AutoCAD.Geometry.Point3d(p.Easting, 50, 0), p.LabelLocation));
    }

    [Fact]
    public void RotateTurnsTheChosenLabelsToThePickedDirection()
    {
        var doc = Cad.Open(P1, P2, "12\tCogoPoint\tPointNumber=3");
        Cad.Run(() => new PointRotate.Commands().cmdRotateCogoPoints(), "10 11", "1,1", "2,2");
        // (1,1) to (2,2) is 45°, π/4. Unselected point 3 keeps 0. Rounding to 9 places hides
        // floating noise.
        Assert.Equal(new[] { Math.Round(Math.PI / 4, 9), Math.Round(Math.PI / 4, 9), 0 }, doc.Entities<CogoPoint>().Select(p => Math.Round(p.LabelRotation, 9)));
    }

    [Fact]
    public void RotateChangesNothingWhenASelectionOrPickIsCancelled()
    {
        var doc = Cad.Open(P1, P2);
        Cad.Run(() => new PointRotate.Commands().cmdRotateCogoPoints(), "");
        // Cancelling the second pick after a selection must also leave all rotations at 0.
        Cad.Run(() => new PointRotate.Commands().cmdRotateCogoPoints(), "10", "1,1", "");
        Assert.All(doc.Entities<CogoPoint>(), p => Assert.Equal(0, p.LabelRotation));
    }
}
