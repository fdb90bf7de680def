// Stand-in for the XAF Validation module: checks RuleRequiredField, RuleUniqueValue and Save-context RuleCriteria
// when a session commits, and Delete-context RuleCriteria when an object space deletes. A broken rule throws
// a ValidationException that names the rule; nothing is stored or deleted.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;

namespace DevExpress.Persistent.Validation
{
    public class ValidationException : Exception
    {
        public ValidationException(string message) : base(message) { }
    }

    static class Validator
    {
        /// <summary>
        /// Rules are checked whenever a session commits, even outside XAF. In XAF, the Validation
        /// module checks rules through the application's object space when it saves or deletes, and
        /// a plain XPO commit checks nothing.
        /// </summary>
        internal static void CheckSave(Session session, IEnumerable<PersistentBase> objects)
        {
            var saving = objects.ToList();
            foreach (var o in saving)
            {
                CheckCriteria(o, DefaultContexts.Save);
                foreach (PropertyInfo property in o.GetType().GetProperties())
                {
                    if (property.GetCustomAttribute<RuleRequiredFieldAttribute>() is RuleRequiredFieldAttribute required && IsEmpty(property.GetValue(o)))
                    {
                        Fail($"RuleRequiredField for {o.GetType().Name}.{property.Name}", required.CustomMessageTemplate ?? $"\"{property.Name}\" must not be empty.");
                    }
                    if (property.GetCustomAttribute<RuleUniqueValueAttribute>() is RuleUniqueValueAttribute unique)
                    {
                        object value = property.GetValue(o);
                        if (unique.SkipNullOrEmptyValues && IsEmpty(value)) continue;
                        bool taken = session.Query<PersistentBase>().Concat(saving)
                            .Where(other => other != o && property.DeclaringType.IsInstanceOfType(other) && !other.IsDeleted)
                            .Any(other => Equals(property.GetValue(other), value));
                        if (taken)
                        {
                            Fail($"RuleUniqueValue for {o.GetType().Name}.{property.Name}", unique.CustomMessageTemplate ?? $"The \"{property.Name}\" field must be unique: \"{value}\" is taken.");
                        }
                    }
                }
            }
        }

        internal static void CheckCriteria(object target, DefaultContexts context)
        {
            foreach (var rule in target.GetType().GetCustomAttributes<RuleCriteriaAttribute>(true).Where(r => r.TargetContexts == context))
            {
                if (!CriteriaOperator.Fit(CriteriaOperator.Parse(rule.Criteria), target))
                {
                    Fail(rule.Id, rule.CustomMessageTemplate ?? $"The criteria \"{rule.Criteria}\" is not met.");
                }
            }
        }

        static bool IsEmpty(object value) => value == null || (value is string s && s.Trim().Length == 0) || (value is DateTime d && d == DateTime.MinValue);

        static void Fail(string ruleId, string message) => throw new ValidationException($"Data Validation Error: {ruleId}: {message}");
    }
}
