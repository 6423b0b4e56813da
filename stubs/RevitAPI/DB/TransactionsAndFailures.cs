// Stand-in for the host's (Revit 2021) undo journal, element deletion, sub-transactions, transaction groups,
// failure handling and Performance Adviser, written from the library's calls. While a transaction or group is open the
// document keeps one undo step per change; rolling back replays them backwards. Failures posted in a
// transaction go to its failures preprocessor on Commit; an error left unresolved rolls the transaction back.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        List<Action> journal;
        bool undoing;
        int openGroups;
        readonly List<FailureMessage> posted = new List<FailureMessage>();

        internal int OpenSubTransactions { get; set; }

        internal void Journal(Action undo)
        {
            if (journal != null && !undoing) journal.Add(undo);
        }

        // A rollback puts the list back as it is now.
        internal void JournalList<T>(List<T> list)
        {
            var before = list.ToList();
            Journal(() => { list.Clear(); list.AddRange(before); });
        }

        internal int OpenJournal()
        {
            if (journal == null) journal = new List<Action>();
            return journal.Count;
        }

        internal void CloseJournal()
        {
            if (openGroups == 0 && !IsModifiable) journal = null;
        }

        internal void UndoTo(int mark)
        {
            undoing = true;
            try
            {
                while (journal != null && journal.Count > mark)
                {
                    Action undo = journal[journal.Count - 1];
                    journal.RemoveAt(journal.Count - 1);
                    undo();
                }
            }
            finally { undoing = false; }
        }

        public ICollection<ElementId> Delete(ElementId elementId)
        {
            CheckModifiable();
            Element element = GetElement(elementId);
            if (element == null) throw new Exceptions.ArgumentException("The element does not exist in the document.", "elementId");
            var deleted = new List<ElementId>();
            foreach (Element e in elements.Values.Where(e => e.DependsOn(element)).ToList()) deleted.AddRange(Delete(e.Id));
            ConnectorManager cm = (element as MEPCurve)?.ConnectorManager ?? (element as FamilyInstance)?.MEPModel?.ConnectorManager;
            foreach (Connector c in cm?.Connectors.Cast<Connector>() ?? Enumerable.Empty<Connector>()) c.Unjoin();
            elements.Remove(elementId);
            Journal(() => elements[elementId] = element);
            deleted.Add(elementId);
            return deleted;
        }

        public FailureMessageKey PostFailure(FailureMessage message)
        {
            CheckModifiable();
            posted.Add(message);
            Journal(() => posted.Remove(message));
            // Each call returns a new empty key that is tied to no posted message, unlike Revit,
            // where the returned key identifies the failure that was posted.
            return new FailureMessageKey();
        }

        // Runs the preprocessor over the posted failures; false when the transaction must roll back.
        internal bool ProcessFailures(IFailuresPreprocessor preprocessor)
        {
            if (posted.Count == 0) return true;
            var accessor = new FailuresAccessor(posted.Select(m => new FailureMessageAccessor(m)).ToList());
            FailureProcessingResult result = preprocessor == null ? FailureProcessingResult.Continue : preprocessor.PreprocessFailures(accessor);
            posted.Clear();
            return result != FailureProcessingResult.ProceedWithRollBack && !accessor.Remaining.Any(m => m.GetSeverity() == FailureSeverity.Error);
        }

        internal void OpenGroup() { openGroups++; OpenJournal(); }

        internal void CloseGroup()
        {
            openGroups--;
            CloseJournal();
        }
    }

    public partial class Element
    {
        // Elements that go with the given one when it is deleted: the types of a family, the elements of a
        // type, what a host holds.
        internal bool DependsOn(Element element) => this is FamilySymbol symbol && symbol.Family == element || GetTypeId() == element.Id
            || this is FamilyInstance fi && fi.Host == element || this is Opening op && op.Host == element;

        public IList<ElementId> GetDependentElements(ElementFilter filter) =>
            Document.Elements.Where(e => (e.DependsOn(this) || e.OwnedBy(this)) && (filter == null || filter.PassesFilter(e))).Select(e => e.Id).ToList();

        internal virtual bool OwnedBy(Element owner) => false;
    }

    public partial class FailureMessageKey { }

    public partial class SubTransaction : IDisposable
    {
        readonly Document document;
        TransactionStatus status = TransactionStatus.Uninitialized;
        int mark;

        public SubTransaction(Document document) { this.document = document; }
        public TransactionStatus GetStatus() => status;

        public TransactionStatus Start()
        {
            if (status != TransactionStatus.Uninitialized || !document.IsModifiable)
                throw new Exceptions.InvalidOperationException("A sub-transaction can only be started inside an open transaction.");
            mark = document.OpenJournal();
            document.OpenSubTransactions++;
            return status = TransactionStatus.Started;
        }

        public TransactionStatus Commit()
        {
            CheckStarted();
            document.OpenSubTransactions--;
            return status = TransactionStatus.Committed;
        }

        public TransactionStatus RollBack()
        {
            CheckStarted();
            document.UndoTo(mark);
            document.OpenSubTransactions--;
            return status = TransactionStatus.RolledBack;
        }

        void CheckStarted()
        {
            if (status != TransactionStatus.Started || !document.IsModifiable) throw new Exceptions.InvalidOperationException("The sub-transaction has not been started.");
        }

        public void Dispose()
        {
            if (status == TransactionStatus.Started && document.IsModifiable) RollBack();
        }
    }

    public partial class TransactionGroup : IDisposable
    {
        readonly Document document;
        TransactionStatus status = TransactionStatus.Uninitialized;
        int mark;

        public TransactionGroup(Document document, string name) { this.document = document; Name = name; }
        public string Name { get; }
        public TransactionStatus GetStatus() => status;

        public TransactionStatus Start()
        {
            if (status != TransactionStatus.Uninitialized || document.IsModifiable)
                throw new Exceptions.InvalidOperationException("A transaction group cannot be started while a transaction is open.");
            mark = document.OpenJournal();
            document.OpenGroup();
            return status = TransactionStatus.Started;
        }

        /// <summary>
        /// Assimilating here only closes the group and leaves the journal as it is, whereas in
        /// Revit it merges the transactions committed inside the group into a single undo record.
        /// </summary>
        public TransactionStatus Assimilate() => Close(TransactionStatus.Committed);

        public TransactionStatus RollBack()
        {
            CheckStarted();
            document.UndoTo(mark);
            return Close(TransactionStatus.RolledBack);
        }

        TransactionStatus Close(TransactionStatus to)
        {
            CheckStarted();
            document.CloseGroup();
            return status = to;
        }

        void CheckStarted()
        {
            if (status != TransactionStatus.Started || document.IsModifiable)
                throw new Exceptions.InvalidOperationException("The group has not been started, or a transaction inside it is still open.");
        }

        public void Dispose()
        {
            if (status == TransactionStatus.Started && !document.IsModifiable) RollBack();
        }
    }

    public enum FailureSeverity
    {
        None = 0,
        Warning = 1,
        Error = 2,
        DocumentCorruption = 3,
    }

    public enum FailureProcessingResult
    {
        Continue = 0,
        ProceedWithRollBack = 1,
        ProceedWithCommit = 2,
        WaitForUserInput = 3,
    }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public partial class FailureHandlingOptions
    {
        IFailuresPreprocessor preprocessor;
        internal FailureHandlingOptions() { }
        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor failuresPreprocessor) { preprocessor = failuresPreprocessor; return this; }
        public IFailuresPreprocessor GetFailuresPreprocessor() => preprocessor;
        internal FailureHandlingOptions Copy() => new FailureHandlingOptions { preprocessor = preprocessor };
    }

    public partial class FailureDefinitionId : IEquatable<FailureDefinitionId>
    {
        public FailureDefinitionId(Guid guid) { Guid = guid; }
        public Guid Guid { get; }
        public bool Equals(FailureDefinitionId other) => !(other is null) && other.Guid == Guid;
        public override bool Equals(object obj) => Equals(obj as FailureDefinitionId);
        public override int GetHashCode() => Guid.GetHashCode();
        public static bool operator ==(FailureDefinitionId a, FailureDefinitionId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(FailureDefinitionId a, FailureDefinitionId b) => !(a == b);
    }

    public partial class FailureDefinition
    {
        static readonly Dictionary<FailureDefinitionId, FailureDefinition> Registry = new Dictionary<FailureDefinitionId, FailureDefinition>();

        FailureDefinition(FailureDefinitionId id, FailureSeverity severity, string messageString) { Id = id; Severity = severity; Description = messageString; }
        internal FailureDefinitionId Id { get; }
        public FailureSeverity Severity { get; }
        internal string Description { get; }

        /// <summary>
        /// This stub registers a definition at any time and refuses only a duplicate id, unlike
        /// Revit, which accepts new failure definitions only while the application is starting up.
        /// </summary>
        public static FailureDefinition CreateFailureDefinition(FailureDefinitionId id, FailureSeverity severity, string messageString)
        {
            if (Registry.ContainsKey(id)) throw new Exceptions.ArgumentException("The failure definition is already registered.", "id");
            return Registry[id] = new FailureDefinition(id, severity, messageString);
        }

        internal static FailureDefinition Find(FailureDefinitionId id) => Registry.TryGetValue(id, out var d) ? d : null;
    }

    public static partial class BuiltInFailures
    {
        static FailureDefinitionId Warning(string guid, string text) =>
            FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(new Guid(guid)), FailureSeverity.Warning, text).Id;

        public static partial class InaccurateFailures
        {
            public static FailureDefinitionId PositionLockedMove { get; } = Warning("0c1a4d1e-6e0f-4a38-9b51-3e1c5a0f7a01", "A locked element was moved.");
        }

        public static partial class OverlapFailures
        {
            public static FailureDefinitionId ModelsOverlap { get; } = Warning("0c1a4d1e-6e0f-4a38-9b51-3e1c5a0f7a02", "Elements overlap.");
        }
    }

    public partial class FailureMessage
    {
        readonly List<ElementId> failing = new List<ElementId>();

        public FailureMessage(FailureDefinitionId id)
        {
            if (FailureDefinition.Find(id) == null) throw new Exceptions.ArgumentException("The failure definition is not registered.", "id");
            Id = id;
        }

        internal FailureDefinitionId Id { get; }
        public FailureDefinitionId GetFailureDefinitionId() => Id;
        public FailureSeverity GetSeverity() => FailureDefinition.Find(Id).Severity;
        public string GetDescriptionText() => FailureDefinition.Find(Id).Description;
        public ICollection<ElementId> GetFailingElements() => failing.ToList();
        public FailureMessage SetFailingElement(ElementId id) { failing.Clear(); failing.Add(id); return this; }
        public FailureMessage SetFailingElements(ICollection<ElementId> ids) { failing.Clear(); failing.AddRange(ids); return this; }
    }

    // The stand-in's failures carry no resolutions: a warning is dealt with by deleting it, an error only by
    // rolling back.
    public partial class FailureMessageAccessor
    {
        readonly FailureMessage message;
        internal FailureMessageAccessor(FailureMessage message) { this.message = message; }
        internal bool Deleted { get; set; }
        public FailureSeverity GetSeverity() => message.GetSeverity();
        public FailureDefinitionId GetFailureDefinitionId() => message.GetFailureDefinitionId();
        public ICollection<ElementId> GetFailingElementIds() => message.GetFailingElements().ToList();
        public string GetDescriptionText() => message.GetDescriptionText();
        public bool HasResolutions() => false;
    }

    public partial class FailuresAccessor
    {
        readonly List<FailureMessageAccessor> messages;
        internal FailuresAccessor(List<FailureMessageAccessor> messages) { this.messages = messages; }
        internal IEnumerable<FailureMessageAccessor> Remaining => messages.Where(m => !m.Deleted);

        public IList<FailureMessageAccessor> GetFailureMessages() => Remaining.ToList();

        public void DeleteWarning(FailureMessageAccessor failure)
        {
            if (failure.GetSeverity() != FailureSeverity.Warning) throw new Exceptions.ArgumentException("The failure is not a warning.", "failure");
            failure.Deleted = true;
        }

        // Resolves what has a resolution; the stand-in's failures have none, so nothing changes. A failure
        // already deleted is no longer in the accessor, as on the host.
        public void ResolveFailures(IList<FailureMessageAccessor> failures)
        {
            if (failures.Any(f => f.Deleted)) throw new Exceptions.ArgumentException("A failure is no longer in the accessor.", "failures");
        }
    }

    public partial class PerformanceAdviserRuleId
    {
        internal PerformanceAdviserRuleId(Guid guid) { Guid = guid; }
        public Guid Guid { get; }
    }

    // The adviser holds one rule: families and types that nothing in the document uses.
    public partial class PerformanceAdviser
    {
        static readonly PerformanceAdviserRuleId UnusedFamilies = new PerformanceAdviserRuleId(new Guid("e8c63650-70b7-435a-9010-ec97660c1bda"));
        static readonly FailureDefinitionId UnusedFamiliesFailure = FailureDefinition.CreateFailureDefinition(
            new FailureDefinitionId(new Guid("e8c63650-70b7-435a-9010-ec97660c1bdb")), FailureSeverity.Warning, "Project contains unused families and types").Id;
        static readonly PerformanceAdviser Adviser = new PerformanceAdviser();

        public static PerformanceAdviser GetPerformanceAdviser() => Adviser;
        public IList<PerformanceAdviserRuleId> GetAllRuleIds() => new List<PerformanceAdviserRuleId> { UnusedFamilies };

        public IList<FailureMessage> ExecuteRules(Document document, IList<PerformanceAdviserRuleId> rules)
        {
            var result = new List<FailureMessage>();
            if (!rules.Any(r => r.Guid == UnusedFamilies.Guid)) return result;
            var used = new HashSet<ElementId>(document.Elements.Where(e => !(e is ElementType)).Select(e => e.GetTypeId()));
            foreach (Family family in document.Elements.OfType<Family>().ToList())
            {
                var symbols = document.Elements.OfType<FamilySymbol>().Where(s => s.Family == family).ToList();
                var unused = symbols.Where(s => !used.Contains(s.Id)).Select(s => s.Id).ToList();
                if (unused.Count == symbols.Count) unused.Insert(0, family.Id);
                if (unused.Count > 0) result.Add(new FailureMessage(UnusedFamiliesFailure).SetFailingElements(unused));
            }
            return result;
        }
    }
}
