/*
 * Checks the Solver base class through CallerSolver, which overrides Mode, Reference, Pause,
 * Resume and RestoreState and adds Notify. The mode attribute turns text into Mode and back, and
 * solve calls on the base answer with failure messages. Events reach only the handlers attached to
 * them, and a message filter is available by default. The tests also check that a solver given to
 * the top entry or to CreateSimpleDocument is the one handed back.
 */
using Belnelia.ZALDETIA.FastIterator.Base;
using Belnelia.ZALDETIA.FastIterator.Example;
using Belnelia.ZALDETIA.FastIterator.Interfaces;
using Xunit;

namespace Belnelia.ZALDETIA.FastIterator.Tests
{
    public class SolverTests
    {
        private class CallerSolver : Solver
        {
            /// <summary>
            /// Mode is stored here, so the test sees what the mode attribute writes through the
            /// setter.
            /// </summary>
            private FISolverType mode;

            public CallerSolver() : base("Main")
            {
            }

            public override FISolverType Mode
            {
                get { return mode; }
                set { mode = value; }
            }

            public override IASMNReference Reference
            {
                get { return null; }
            }

            public override void Pause()
            {
            }

            public override void Resume()
            {
            }

            public override bool RestoreState(string state)
            {
                return state == "saved";
            }

            /// <summary>
            /// Raises each of the base's notifications in turn, so the test can count which of them
            /// reach attached handlers.
            /// </summary>
            public void Notify()
            {
                OnStateChanged();
                OnSolveFailed(new FIMessageChain());
                OnSolveSucceeded(new FIMessageChain());
                OnSolveMessage(this, new FIMessageChain());
            }
        }

        [Theory]
        [InlineData("SM", FISolverType.SOLVER_SM)]
        [InlineData("EO", FISolverType.SOLVER_EO)]
        [InlineData("ReverseFlow", FISolverType.SOLVER_REVERSE_FLOW)]
        [InlineData("Dynamic", FISolverType.SOLVER_DYNAMIC)]
        public void ModeAttributeNamesTheSolverMode(string name, FISolverType mode)
        {
            CallerSolver solver = new CallerSolver();
            IASMNAttribute attribute = solver.Attributes.Find("mode");
            // Before any write the attribute reads Unknown; a name it does not know sets
            // SOLVER_UNKONWN.
            Assert.Equal("Unknown", attribute.StringVal);
            attribute.StringVal = name;
            Assert.Equal(mode, solver.Mode);
            Assert.Equal(name, solver.Attributes.Find("mode").StringVal);
            attribute.StringVal = "Other";
            Assert.Equal(FISolverType.SOLVER_UNKONWN, solver.Mode);
        }

        [Fact]
        public void SolverIsReachedFromTheTopAndAnswersByDefault()
        {
            CallerSolver solver = new CallerSolver();
            TopEntry top = Program.BuildTree();
            top.SetSolver(solver);
            FIIterator it = Creator.FIIterator(top, false);
            Assert.Same(solver, it.Solver);
            IASMNSolver reached = it.Solver;
            IASMNAttrCursor cursor = reached.Attributes;
            // The solver's own cursor holds two attributes, one of them id with the name passed to
            // the base constructor.
            Assert.Equal(2, cursor.Count);
            Assert.True(cursor.SeekByKey(SeekOrigin.SeekBegin, "id"));
            Assert.Equal("Main", cursor.Current.StringVal);

            IASMNMessages messages;
            // Both SynchronousSolve forms return false with one message at severity -1, and
            // CanSolve answers No solver.
            Assert.False(reached.SynchronousSolve(out messages));
            Assert.Equal("Not Supported", messages.Text(0));
            Assert.Equal((FIMessageSeverity)(-1), messages.Severity(0));
            Assert.False(reached.SynchronousSolve(10.0, out messages));
            Assert.Equal(1, messages.Count);
            Assert.False(reached.CanSolve(out messages));
            Assert.Equal("No solver", messages.Text(0));
            Assert.False(reached.RestoreState("state"));
            Assert.True(reached.RestoreState("saved"));
            // The first Notify runs with no handler attached; after attaching, one Notify raises
            // StateChanged exactly once.
            solver.Notify();
            int raised = 0;
            solver.StateChanged += (s, e) => raised++;
            solver.Notify();
            Assert.Equal(1, raised);

            // A filter exists by default, and the setter replaces it with the given instance.
            Assert.IsType<FIMessageFilter>(reached.Filter);
            FIMessageFilter filter = new FIMessageFilter();
            reached.Filter = filter;
            Assert.Same(filter, reached.Filter);
        }

        [Fact]
        public void SimpleDocumentShowsItsAttributes()
        {
            CallerSolver solver = new CallerSolver();
            TopEntry top = Program.BuildTree();
            FIDocument document = Creator.CreateSimpleDocument("Plant", "plant.fi", "2.1", top, solver);
            Assert.Same(solver, document.Solver);
            FIIterator it = (FIIterator)document.Iterator;
            Assert.True(it.MoveToChild("Blocks.B1.TEMP"));
            Assert.Equal("80", Trees.Value(it));
            IASMNAttrCursor cursor = document.CreateAttributeCursor(null);
            // The document's cursor holds file name, application and version as passed to
            // CreateSimpleDocument, plus a fixed status; Save reports false.
            Assert.Equal(4, cursor.Count);
            Assert.Equal("plant.fi", cursor.Find("filename").StringVal);
            Assert.Equal("Plant", cursor.Find("application").StringVal);
            Assert.Equal("2.1", cursor.Find("version").StringVal);
            Assert.Equal("Not supported", cursor.Find("status").StringVal);
            Assert.False(document.Save());
        }
    }
}
