using System;
using System.Collections.Generic;
using System.IO;
using EventLoggerAndDebug;
using ModelManagement;
using Objects;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.TheModel
{
    /// <summary>The grid levels and the defaults are static: these tests run in the model's collection.</summary>
    [Collection("Model")]
    public class GridAndOptionsTests
    {
        [Fact]
        public void ANewModelsDefaultBox_StartsWithABandOneStoreyHighOnEveryAxis()
        {
            // The default box: X and Y levels at 0 and 400, Z levels at 0 and 300.
            var c = new global::ModelLibrary.Model(WizardEnum.Empty).Collections;
            c.GridCoordinates.Collection.Clear();
            ModelGridOperations.Init(c);
            Assert.Equal(300, ModelGridOperations.GetCurrentGridCoordinate(DirectionEnum.Z, false).Coordinate);
            Assert.Equal(400, ModelGridOperations.GetCurrentGridCoordinate(DirectionEnum.Y, false).Coordinate);
            Assert.Equal(400, ModelGridOperations.GetCurrentGridCoordinate(DirectionEnum.X, false).Coordinate);
        }

        [Fact]
        public void SteppingAWallXViewUp_MovesItsBandOneLevel()
        {
            // Y levels 0, 400 (the default box), 800 and 1200; the band starts at 0 - 400.
            var c = new global::ModelLibrary.Model(WizardEnum.Empty).Collections;
            c.GridCoordinates.Collection.Clear();
            ModelGridOperations.Init(c);
            c.GridCoordinates.Insert(new global::Objects.Object.GridCoordinate { Coordinate = 800, Direction = DirectionEnum.Y, Visible = true });
            c.GridCoordinates.Insert(new global::Objects.Object.GridCoordinate { Coordinate = 1200, Direction = DirectionEnum.Y, Visible = true });
            ModelGridOperations.SetUpperLevel(c, ViewDirectionEnum.XZ);
            Assert.Equal(400, ModelGridOperations.GetCurrentGridCoordinate(DirectionEnum.Y, true).Coordinate);
            Assert.Equal(800, ModelGridOperations.GetCurrentGridCoordinate(DirectionEnum.Y, false).Coordinate);
        }

        [Fact]
        public void ATabulatedSpectrumAddedToAnEmptyList_LeavesKeys1To4ToTheStandardSpectra()
        {
            var property = new global::Objects.ModelProperty.ModelPropertyClass();
            var spectra = new SortedList<int, global::Objects.ModelProperty.SpectralResponse>();
            property.AddSpectralResponse(ref spectra, "Site", new SortedList<double, double> { { 0, 0.2 }, { 0.5, 0.5 }, { 2, 0.1 } }, 0.5f, 975f);
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, spectra.Keys);
            Assert.IsType<global::Objects.ModelProperty.SpectralResponseCustom>(spectra[5]);
        }

        [Fact]
        public void AStoredOptionsTableWithoutTheSvsMethod_LoadsItsDefaultMethod()
        {
            string dir = Path.Combine(Path.GetTempPath(), "histra_options_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Logger.CreateInstance(Path.Combine(dir, "log.txt"));
            Logger.ShowMessage = false;
            var before = new global::Objects.Defaults.AdvancedOptionsDefault();
            before.SetFromDefault();
            try
            {
                // A table saved before the SVS method was stored: the method takes its default.
                File.WriteAllText(Path.Combine(dir, "dbo.AdvancedOptionsDefault.csv"),
                    "InterfaceNrow;ToleranceNode;TolerancePlane\n3;0.01;0.01\n");
                DefaultValues.methodSVS = MethodSVSenum.MethodB;
                new DBManagement.dbSQLServerModelManager().GetAdvancedOptionsDefault(dir);
                Assert.Equal(MethodSVSenum.MethodA, DefaultValues.methodSVS);
            }
            finally
            {
                before.SetToDefault();
                try { Directory.Delete(dir, true); } catch (IOException) { }
            }
        }
    }
}
