// Stand-in for the host's (Revit 2021) routing preferences, written from the library's calls: each MEP curve
// type holds ordered rules per fitting group, each rule naming a fitting symbol with optional size criteria.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// This stub's group types stop at Unions, while the host's enum also has further groups such
    /// as mechanical joints and caps.
    /// </summary>
    public enum RoutingPreferenceRuleGroupType
    {
        Undefined = -1,
        Segments = 0,
        Elbows = 1,
        Junctions = 2,
        Crosses = 3,
        Transitions = 4,
        Unions = 5,
    }

    public enum PartType
    {
        Undefined = 0,
        Normal = 1,
        Elbow = 5,
        Tee = 7,
        Transition = 8,
        Cross = 9,
        Union = 11,
    }

    public abstract partial class RoutingCriterionBase { }

    public partial class PrimarySizeCriterion : RoutingCriterionBase
    {
        public PrimarySizeCriterion(double minimumSize, double maximumSize) { MinimumSize = minimumSize; MaximumSize = maximumSize; }
        public double MinimumSize { get; }
        public double MaximumSize { get; }
    }

    public partial class RoutingPreferenceRule
    {
        readonly List<RoutingCriterionBase> criteria = new List<RoutingCriterionBase>();

        public RoutingPreferenceRule(ElementId MEPPartId, string description) { this.MEPPartId = MEPPartId; Description = description; }
        public ElementId MEPPartId { get; }
        public string Description { get; }
        public int NumberOfCriteria => criteria.Count;
        public RoutingCriterionBase GetCriterion(int index) => criteria[index];
        public void AddCriterion(RoutingCriterionBase criterion) { GeomTol.NotNull(criterion, "criterion"); criteria.Add(criterion); }

        // No criterion, or a primary size criterion holding the size, lets the rule apply.
        internal bool Fits(double size) =>
            criteria.Count == 0 || criteria.OfType<PrimarySizeCriterion>().Any(c => size >= c.MinimumSize && size <= c.MaximumSize);
    }

    public partial class RoutingPreferenceManager
    {
        readonly Element owner;
        readonly Dictionary<RoutingPreferenceRuleGroupType, List<RoutingPreferenceRule>> groups = new Dictionary<RoutingPreferenceRuleGroupType, List<RoutingPreferenceRule>>();
        internal RoutingPreferenceManager(Element owner) { this.owner = owner; }

        List<RoutingPreferenceRule> Rules(RoutingPreferenceRuleGroupType groupType)
        {
            if (groupType == RoutingPreferenceRuleGroupType.Undefined) throw new Exceptions.ArgumentException("The group type is undefined.", "groupType");
            return groups.TryGetValue(groupType, out var rules) ? rules : groups[groupType] = new List<RoutingPreferenceRule>();
        }

        List<RoutingPreferenceRule> Editable(RoutingPreferenceRuleGroupType groupType, int index, int count)
        {
            owner.Document.CheckModifiable();
            var rules = Rules(groupType);
            if (index < 0 || index >= rules.Count + count) throw new Exceptions.ArgumentOutOfRangeException("index");
            owner.Document.JournalList(rules); // a rollback puts the rules back
            return rules;
        }

        public int GetNumberOfRules(RoutingPreferenceRuleGroupType groupType) => Rules(groupType).Count;

        public RoutingPreferenceRule GetRule(RoutingPreferenceRuleGroupType groupType, int index)
        {
            var rules = Rules(groupType);
            if (index < 0 || index >= rules.Count) throw new Exceptions.ArgumentOutOfRangeException("index");
            return rules[index];
        }

        public void AddRule(RoutingPreferenceRuleGroupType groupType, RoutingPreferenceRule rule) => AddRule(groupType, rule, Rules(groupType).Count);

        public void AddRule(RoutingPreferenceRuleGroupType groupType, RoutingPreferenceRule rule, int index)
        {
            GeomTol.NotNull(rule, "rule");
            Editable(groupType, index, 1).Insert(index, rule);
        }

        public void RemoveRule(RoutingPreferenceRuleGroupType groupType, int index) => Editable(groupType, index, 0).RemoveAt(index);

        // The first rule of the group whose fitting exists and whose criteria hold the size.
        internal FamilySymbol Choose(RoutingPreferenceRuleGroupType groupType, double size) =>
            Rules(groupType).Where(r => r.Fits(size)).Select(r => owner.Document.GetElement(r.MEPPartId) as FamilySymbol).FirstOrDefault(s => s != null);
    }
}
