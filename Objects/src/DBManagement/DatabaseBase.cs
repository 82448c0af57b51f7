/*
 * Defines the abstract storage contract for analysis results: opening, clearing, inserting into
 * and querying the tables named by Tables, plus flushing and an exclusive lock. Queries narrow by
 * analysis key, combination, step, key or parent key, and typed calls return objects derived from
 * BaseObjectStateDBclass. Lock returns an ExclusiveLock whose Dispose calls back into the owning
 * database's Unlock, so disposing the token releases the lock, for example at the end of a using
 * block.
 */
namespace DBManagement
{
    using System;
    using System.Collections.Generic;
    using TeltaZo;

    public abstract class DatabaseBase : IDisposable
    {
        public abstract void Dispose();

        /// <summary>
        /// DatabaseManager.Init compares type and filename with its arguments to decide whether to
        /// dispose the current instance.
        /// </summary>
        public abstract DatabaseType type { get; }

        public abstract string filename { get; }

        public abstract void Clear();

        public abstract void Clear(int analysisKey, int combination);

        public abstract bool exists { get; }

        public abstract void Open();

        public abstract void Close();

        public abstract ExclusiveLock Lock();

        /// <summary>
        /// Because Unlock is protected, outside callers cannot reach it directly.
        /// ExclusiveLock.Dispose can call it because a nested class may use protected members of
        /// its enclosing type.
        /// </summary>
        protected abstract void Unlock(ExclusiveLock _lock);

        public abstract void Insert<T>(Tables table, T obj) where T : Objects.ElementStates.BaseObjectStateDBclass, new();

        public abstract void Insert(Tables table, Dictionary<string, object> d);

        /// <summary>
        /// The new() constraint lets an implementation create a T for each row it returns.
        /// </summary>
        public abstract IEnumerable<T> GetByFilter<T>(Tables table, Dictionary<string, object> filter) where T : Objects.ElementStates.BaseObjectStateDBclass, new();

        public abstract IEnumerable<T> GetByAnalysisKey<T>(Tables table, int analysisKey) where T : Objects.ElementStates.BaseObjectStateDBclass, new();

        public abstract IEnumerable<T> GetByCombination<T>(Tables table, int analysisKey, int combination) where T : Objects.ElementStates.BaseObjectStateDBclass, new();

        public abstract IEnumerable<T> GetByCombinationKey<T>(Tables table, int analysisKey, int combination, int key) where T : Objects.ElementStates.BaseObjectStateDBclass, new();

        public abstract IEnumerable<T> GetByCombinationParent<T>(Tables table, int analysisKey, int combination, int parentKey) where T : Objects.ElementStates.BaseObjectStateDBclass, new();

        public abstract IEnumerable<T> GetByStep<T>(Tables table, int analysisKey, int combination, int step) where T : Objects.ElementStates.BaseObjectStateDBclass, new();

        public abstract IEnumerable<T> GetByStepParent<T>(Tables table, int analysisKey, int combination, int step, int parentKey) where T : Objects.ElementStates.BaseObjectStateDBclass, new();

        public abstract IEnumerable<T> GetByParent<T>(Tables table, int analysisKey, int combination, int parentKey) where T : Objects.ElementStates.BaseObjectStateDBclass, new();

        public abstract void FlushAndWait();

        public abstract void Flush();

        /// <summary>
        /// Token returned by Lock. The implementation must set database, because Dispose calls
        /// Unlock on it and a null value would throw NullReferenceException. data is an object slot
        /// the implementation may use to hold its own lock state.
        /// </summary>
        public class ExclusiveLock : IDisposable
        {
            internal DatabaseBase database;
            internal object data;

            public void Dispose()
            {
                database.Unlock(this);
            }
        }

        /// <summary>
        /// Every member except None (0) carries a Name attribute whose text matches the member
        /// name.
        /// </summary>
        public enum Tables
        {
            None = 0,
            [Name("ModalValues")]
            ModalValues = 1,
            [Name("DisplModelPoints")]
            DisplModelPoints = 2,
            [Name("DynamicVectorsState")]
            DynamicVectorsState = 3,
            [Name("InterfaceStates")]
            InterfaceStates = 4,
            [Name("NodeCStates")]
            NodeCStates = 5,
            [Name("QuadStates")]
            QuadStates = 6,
            [Name("ReactionSumStates")]
            ReactionSumStates = 7,
            [Name("RestraintStates")]
            RestraintStates = 8,
            [Name("SpringStates")]
            SpringStates = 9,
            [Name("SpringStatesTmp")]
            SpringStatesTmp = 10,
            [Name("ModalShapeValues")]
            ModalShapeValues = 11,
            [Name("TrussStates")]
            TrussStates = 12,
            [Name("VertexStates")]
            VertexStates = 13,
            [Name("FiberStates")]
            FiberStates = 14,
            [Name("FrameStates")]
            FrameStates = 15,
            [Name("FrameSectionStates")]
            FrameSectionStates = 16,
            [Name("SolidStates")]
            SolidStates = 17,
            [Name("InterfaceStatesMF")]
            InterfaceStatesMF = 18,
            [Name("InverseTriangularValues")]
            InverseTriangularValues = 19,
            /// <summary>
            /// The output file's Info table, which holds no AnalysisKey or Combination columns.
            /// </summary>
            [Name("Info")]
            Info = 20,

            /// <summary>
            /// Spring states of the last (vertical) step.
            /// </summary>
            [Name("SpringStateVertical")]
            SpringStateVertical = 21
        }
    }
}
