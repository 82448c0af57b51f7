using System.IO;
using EventLoggerAndDebug;
using Microsoft.Xna.Framework;
using ModelLibrary;
using ModelManagement;
using ModelManagement.GeometryElementsOperations;
using Objects;
using UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.UndoRedo
{
    /// <summary>
    /// The main window's Undo and Redo: the model's changes recorded by UndoRedoOperations.AddUndoElement
    /// (attached to the model as userControlModel.InitModelEvents attaches it), undone and redone on the model.
    /// </summary>
    [Collection("Model")]
    public class UndoRedoTests
    {
        [Fact]
        public void AGeometryFrameAddedIsRemovedByUndoAndComesBackByRedo()
        {
            Logger.CreateInstance(Path.Combine(Path.GetTempPath(), "histra_undo_log.txt"));
            Logger.ShowMessage = false;
            var model = new Model(WizardEnum.Empty);
            Collections c = model.Collections;
            Node a = NodeOperations.AddNodeInModelAtPoint(ref c, Vector3.Zero);
            Node b = NodeOperations.AddNodeInModelAtPoint(ref c, new Vector3(300, 0, 0));
            UndoRedoOperations.Undo.Clear();
            UndoRedoOperations.Redo.Clear();
            model.IsModelModifiedEvent += UndoRedoOperations.AddUndoElement;
            var frame = new GeometryFrame { NodeKeys = new[] { a.Key, b.Key } };
            c.GeometryFrames.Insert(frame);
            Assert.Single(UndoRedoOperations.Undo);

            UndoRedoOperations.ExecuteLastUndo(ref c);
            Assert.Null(c.TryGetElement(frame.Key, ElementTypeEnum.GeometryFrame));
            Assert.Empty(UndoRedoOperations.Undo);

            UndoRedoOperations.ExecuteLastRedo(ref c);
            var back = c.TryGetElement(frame.Key, ElementTypeEnum.GeometryFrame) as GeometryFrame;
            Assert.NotNull(back);
            Assert.Equal(new[] { a.Key, b.Key }, back.NodeKeys);
            Assert.Single(UndoRedoOperations.Undo);
            Assert.Empty(UndoRedoOperations.Redo);

            // a computational frame (the Frames tool) is undone the same way
            var beam = new Frame { NodeKeys = new[] { a.Key, b.Key } };
            c.Frames.Insert(beam);
            UndoRedoOperations.ExecuteLastUndo(ref c);
            Assert.Null(c.TryGetElement(beam.Key, ElementTypeEnum.Frame));
        }
    }
}
