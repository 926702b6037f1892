/*
 * Base solver and its event argument. Solver keeps a name and a message filter that starts empty,
 * and its default members report no support. Synchronous solves and CanSolve fail with a
 * one-message chain, asynchronous solves return false, and save, restore, mode and time do
 * nothing. It raises failure, success, message and state-change events, and exposes id and mode as
 * named attributes, with the mode converted to and from fixed strings. Subclasses supply the
 * reference, Pause and Resume, and override what they implement.
 */
using System;
using Belnelia.ZALDETIA.FastIterator.Interfaces;
using System.Reflection;
namespace Belnelia.ZALDETIA.FastIterator
{
    /// <summary>
    /// Carries a notification kind and the object it came from; the protected constructor leaves
    /// both unset for derived types.
    /// </summary>
    public class SolveEventArgs:EventArgs
    {
        #region members
        #region protected members
        protected FISolverNotify _event;
        protected object _source;
        protected SolveEventArgs() { }
        #endregion protected members
        #region public members
        public SolveEventArgs(FISolverNotify Event, object Source)
        {
            _event = Event;
            _source = Source;
        }

        public FISolverNotify Event
        {
            get { return _event; }
        }

        public object Source
        {
            get { return _source; }
        }
        #endregion public members
        #endregion members

    }
    public abstract class Solver : MarshalByRefObject, IAttributeCollection, IASMNSolver, IASMNContainedNode
    {
        #region members
        #region protected members
        protected string name;
        /// <summary>
        /// Never null after construction, since the Filter setter accepts only FIMessageFilter
        /// instances.
        /// </summary>
        protected FIMessageFilter filter;
        #endregion protected members
        #region public members
        public Solver(string name)
        {
            this.name = name;
            this.filter = new FIMessageFilter();
        }
        #region virtual members
        /// <summary>
        /// The default getter always reports unknown and the setter does nothing, so the mode
        /// attribute has no effect unless this is overridden.
        /// </summary>
        public virtual FISolverType Mode
        {
            get { return FISolverType.SOLVER_UNKONWN; }
            set { ;}
        }

        public virtual void Initialize()
        {
            ;
        }
        #region events
        public virtual event MessageEventHandler SolveFailed;
        /// <summary>
        /// Each raiser wraps the chain in a new MessageEventArgs and invokes the handlers only if
        /// any are attached.
        /// </summary>
        protected virtual void OnSolveFailed(FIMessageChain messages)
        {
            MessageEventArgs e = new MessageEventArgs(messages);
            SolveFailed?.Invoke(this, e); 
        }
        public virtual event MessageEventHandler SolveSucceeded;
        protected virtual void OnSolveSucceeded(FIMessageChain messages)
        {
            MessageEventArgs e = new MessageEventArgs(messages);
            SolveSucceeded?.Invoke(this, e); 
        }

        public virtual event MessageEventHandler SolverMessage;
        /// <summary>
        /// Unlike the other raisers, this passes the given Source as the sender instead of the
        /// solver.
        /// </summary>
        protected virtual void OnSolveMessage(object Source, FIMessageChain messages)
        {
            MessageEventArgs e = new MessageEventArgs(messages);
            SolverMessage?.Invoke(Source, e);
        }

        public virtual event EventHandler StateChanged;

        protected virtual void OnStateChanged()
        {
            StateChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion events
        #endregion virtual members
        #endregion public members
        #region interface implementation methods


        /// <summary>
        /// Exposes the solver name under the id attribute.
        /// </summary>
        [AttributeProperty("id")]
        protected internal FIAttribute getValue
        {
            get { return new FIAttribute(name); }
        }


        /// <summary>
        /// Maps each known mode to a fixed string and anything else to Unknown. The setter compares
        /// strings exactly, so "eo" becomes SOLVER_UNKONWN before being handed to Mode.
        /// </summary>
        [AttributeProperty("mode")]
        protected internal FIAttribute getMode
        {
            get{
                string m = "";
                switch (Mode)
                {
                    default:
                        m = "Unknown";
                        break;
                    case FISolverType.SOLVER_UNKONWN:
                        m = "Unknown";
                        break;
                    case FISolverType.SOLVER_SM:
                        m = "SM";
                        break;
                    case FISolverType.SOLVER_EO:
                        m = "EO";
                        break;
                    case FISolverType.SOLVER_REVERSE_FLOW:
                        m = "ReverseFlow";
                        break;
                    case FISolverType.SOLVER_DYNAMIC:
                        m = "Dynamic";
                        break;
                }
                return new FIAttribute(m);
            }
            set
            {
                FISolverType mode = FISolverType.SOLVER_UNKONWN;
                if ((string)value == "SM")
                    mode=FISolverType.SOLVER_SM;
                else if ((string)value == "EO")
                    mode=FISolverType.SOLVER_EO;
                else if ((string)value == "ReverseFlow")
                    mode=FISolverType.SOLVER_REVERSE_FLOW;
                else if ((string)value == "Dynamic")
                    mode=FISolverType.SOLVER_DYNAMIC;

                Mode = mode;
            }
        }
        public IASMNAttrCursor CreateAttributeCursor(IASMNNodeContainer source)
        {
            AttributeCursor ac = new AttributeCursor(this, source);
            ac.Seek(SeekOrigin.SeekBegin, 0);
            return ac;
        }

        /// <summary>
        /// Explicit interface forwarding to the virtual RestoreState, so interface callers also
        /// reach overrides.
        /// </summary>
        bool IASMNSolver.RestoreState(string state)
        {
            return RestoreState(state);
        }

        /// <summary>
        /// Time reads 0 and ignores writes unless overridden.
        /// </summary>
        public virtual double Time
        {
            get { return 0; }
            set { ;}
        }
        /// <summary>
        /// Builds a fresh cursor with no container source on every read.
        /// </summary>
        public IASMNAttrCursor Attributes
        {
            get { return CreateAttributeCursor(null); }
        }

        /// <summary>
        /// No container tracking: pushes are dropped, and CurrentContainer and PopContainer always
        /// give null.
        /// </summary>
        public void PushContainer(IASMNNodeContainer container)
        {
            ;
        }

        public IASMNNodeContainer CurrentContainer
        {
            get { return null; }
        }

        public IASMNNodeContainer PopContainer()
        {
            return null;
        }

        public bool ValidUnit(string uom)
        {
            return false;
        }

        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Default result is false, with a chain holding one message of severity -1, system 0 and
        /// number 0.
        /// </summary>
        public virtual bool SynchronousSolve(double stopAt, out IASMNMessages messages)
        {
            FIMessageChain fimsgs = new FIMessageChain();
            fimsgs.Add((FIMessageSeverity)(-1), 0, 0, "Not Supported");
             messages = fimsgs;
            return false;
        }

        public virtual bool SynchronousSolve(out IASMNMessages messages)
        {
            FIMessageChain fimsgs = new FIMessageChain();
            fimsgs.Add((FIMessageSeverity)(-1), 0, 0, "Not Supported");
            messages = fimsgs;
            return false;
        }

        /// <summary>
        /// Reports false with a single reason message in the out chain.
        /// </summary>
        public virtual bool CanSolve(out IASMNMessages reason)
        {
            FIMessageChain fimsgs = new FIMessageChain();
            fimsgs.Add((FIMessageSeverity)(-1), 0, 0, "No solver");
            reason = fimsgs;
            return false;
        }

        public virtual bool AsynchronousSolve()
        {
            return false;
        }

        public virtual bool AsynchronousSolve(double stopat)
        {
            return false;
        }

        public virtual void Stop()
        {
            ;
        }

        public virtual void Restart()
        {
            ;
        }

        /// <summary>
        /// Returns an empty state by default; the matching RestoreState default rejects every state
        /// with false.
        /// </summary>
        public virtual string SaveState()
        {
            return "";
        }

        public virtual bool RestoreState(string state)
        {
            return false;
        }

        public abstract IASMNReference Reference
        {
            get;

        }

        public abstract void  Pause();

        

        public abstract void  Resume();


        /// <summary>
        /// The setter ignores null and any filter that is not an FIMessageFilter, and keeps the
        /// current one.
        /// </summary>
        public virtual IASMNMessageFilter Filter
        {
            get
            {
                return filter;
            }
            set
            {
                if (typeof(FIMessageFilter).IsInstanceOfType(value))
                    this.filter = (FIMessageFilter)value;
            }
        }
        #endregion interface implementation methods
        #endregion members
    }
}
