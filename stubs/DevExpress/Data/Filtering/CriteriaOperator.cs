// Stand-in for DevExpress's XPO criteria language (DevExpress.Data.Filtering), written from the
// callers in this project: the operator tree, its evaluation against plain objects and its text.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace DevExpress.Data.Filtering
{
    /// <summary>
    /// Builds and evaluates a tree of criteria operators against plain objects through reflection:
    /// Parse hands text to CriteriaParser, each node's Eval reads property paths, compares values
    /// and combines booleans, and Fit or Evaluate run the tree on one target. ToString turns the
    /// tree back into criteria text, with Wrap putting comparisons and groups in brackets. Only the
    /// node kinds, functions and aggregate defined here exist, so parts of the DevExpress criteria
    /// language such as Like, In, Between, Is Null and arithmetic have no node.
    /// </summary>
    public abstract class CriteriaOperator
    {
        /// <summary>Parses criteria text; each '?' takes the next parameter. Null or empty text gives null.</summary>
        public static CriteriaOperator Parse(string criteria, params object[] parameters)
        {
            return CriteriaParser.Parse(criteria, parameters, out _);
        }

        /// <summary>Parses criteria text and returns one OperandValue per '?', for the caller to fill in later.</summary>
        public static CriteriaOperator Parse(string criteria, out OperandValue[] criteriaParametersList)
        {
            return CriteriaParser.Parse(criteria, null, out criteriaParametersList);
        }

        /// <summary>True when the criteria is null or evaluates to true on the target.</summary>
        public static bool Fit(CriteriaOperator criteria, object target)
        {
            return criteria == null || criteria.Eval(target) is bool result && result;
        }

        public static object Evaluate(CriteriaOperator criteria, object target)
        {
            return criteria?.Eval(target);
        }

        internal abstract object Eval(object target);

        internal static PropertyInfo FindProperty(Type type, string name)
        {
            // Walk up from the most derived type so a property hidden with 'new' is not ambiguous.
            for (; type != null; type = type.BaseType)
            {
                PropertyInfo property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null && property.GetIndexParameters().Length == 0)
                {
                    return property;
                }
            }
            return null;
        }

        internal static bool AreEqual(object left, object right)
        {
            if (left == null || right == null)
            {
                return left == null && right == null;
            }
            int? order = CompareValues(left, right);
            if (order != null)
            {
                return order == 0;
            }
            // Otherwise Equals decides, or two objects of one type whose Oid values match.
            PropertyInfo oid = left.GetType() == right.GetType() ? FindProperty(left.GetType(), "Oid") : null;
            object leftOid = oid?.GetValue(left, null);
            return left.Equals(right) || leftOid != null && leftOid.Equals(oid.GetValue(right, null));
        }

        /// <summary>Orders two values of comparable kinds; null when they cannot be ordered.</summary>
        internal static int? CompareValues(object left, object right)
        {
            if (left == null || right == null)
            {
                return null;
            }
            if (left is Guid || right is Guid)
            {
                Guid? leftGuid = ToGuid(left), rightGuid = ToGuid(right);
                return leftGuid != null && rightGuid != null ? leftGuid.Value.CompareTo(rightGuid.Value) : (int?)null;
            }
            if (left is string leftText && right is string rightText)
            {
                return Math.Sign(string.CompareOrdinal(leftText, rightText));
            }
            if (IsNumber(left) && IsNumber(right))
            {
                if (left is double || left is float || right is double || right is float)
                {
                    return Convert.ToDouble(left, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(right, CultureInfo.InvariantCulture));
                }
                return Convert.ToDecimal(left, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(right, CultureInfo.InvariantCulture));
            }
            if (left.GetType() == right.GetType() && left is IComparable comparable)
            {
                // DateTime, bool and the like.
                return Math.Sign(comparable.CompareTo(right));
            }
            return null;
        }

        static Guid? ToGuid(object value)
        {
            return value is Guid guid || value is string text && Guid.TryParse(text, out guid) ? guid : (Guid?)null;
        }

        static bool IsNumber(object value)
        {
            // SByte..Decimal are the numeric type codes; an enum reports its underlying type's code.
            TypeCode code = Type.GetTypeCode(value.GetType());
            return code >= TypeCode.SByte && code <= TypeCode.Decimal;
        }

        internal static string Wrap(CriteriaOperator operand)
        {
            return operand is GroupOperator || operand is BinaryOperator ? "(" + operand + ")" : operand?.ToString();
        }
    }

    public class OperandValue : CriteriaOperator
    {
        public OperandValue()
        {
        }

        public OperandValue(object value)
        {
            Value = value;
        }

        public object Value { get; set; }

        internal override object Eval(object target)
        {
            return Value;
        }

        public override string ToString()
        {
            if (Value == null)
            {
                return "null";
            }
            return Value is string text ? "'" + text.Replace("'", "''") + "'" : Convert.ToString(Value, CultureInfo.InvariantCulture);
        }
    }

    public class OperandProperty : CriteriaOperator
    {
        public OperandProperty(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; }

        internal override object Eval(object target)
        {
            object value = target;
            foreach (string name in PropertyName.Split('.'))
            {
                if (value == null)
                {
                    return null;
                }
                PropertyInfo property = FindProperty(value.GetType(), name);
                if (property == null)
                {
                    throw new InvalidOperationException($"Criteria property '{PropertyName}': type {value.GetType().FullName} has no public property '{name}'.");
                }
                value = property.GetValue(value, null);
            }
            return value;
        }

        public override string ToString()
        {
            return "[" + PropertyName + "]";
        }
    }

    /// <summary>[Collection].Count(): the number of items in a collection property (0 when it is null).</summary>
    public class AggregateOperand : CriteriaOperator
    {
        /// <summary>
        /// Takes only a collection property and always counts it, whereas the DevExpress
        /// AggregateOperand also takes a condition and an aggregate kind such as Exists, Sum or
        /// Max.
        /// </summary>
        public AggregateOperand(OperandProperty collectionProperty)
        {
            CollectionProperty = collectionProperty;
        }

        public OperandProperty CollectionProperty { get; }

        internal override object Eval(object target)
        {
            object value = CollectionProperty.Eval(target);
            if (value == null)
            {
                return 0;
            }
            if (!(value is IEnumerable items))
            {
                throw new InvalidOperationException($"Criteria property '{CollectionProperty.PropertyName}' is not a collection and cannot be counted.");
            }
            return items.Cast<object>().Count();
        }

        public override string ToString()
        {
            return CollectionProperty + ".Count()";
        }
    }

    /// <summary>
    /// Only the six comparisons; the DevExpress enum also has arithmetic and bitwise kinds such as
    /// Plus, Minus and BitwiseAnd, which this stub can neither hold nor evaluate.
    /// </summary>
    public enum BinaryOperatorType
    {
        Equal,
        NotEqual,
        Greater,
        Less,
        LessOrEqual,
        GreaterOrEqual
    }

    public class BinaryOperator : CriteriaOperator
    {
        /// <summary>[propertyName] = value.</summary>
        public BinaryOperator(string propertyName, object value)
            : this(new OperandProperty(propertyName), new OperandValue(value), BinaryOperatorType.Equal)
        {
        }

        public BinaryOperator(CriteriaOperator left, CriteriaOperator right, BinaryOperatorType type)
        {
            LeftOperand = left;
            RightOperand = right;
            OperatorType = type;
        }

        public CriteriaOperator LeftOperand { get; }
        public CriteriaOperator RightOperand { get; }
        public BinaryOperatorType OperatorType { get; }

        internal override object Eval(object target)
        {
            object left = LeftOperand.Eval(target), right = RightOperand.Eval(target);
            if (OperatorType == BinaryOperatorType.Equal || OperatorType == BinaryOperatorType.NotEqual)
            {
                return AreEqual(left, right) == (OperatorType == BinaryOperatorType.Equal);
            }
            int? order = CompareValues(left, right);
            switch (OperatorType)
            {
                case BinaryOperatorType.Greater: return order > 0;
                case BinaryOperatorType.Less: return order < 0;
                case BinaryOperatorType.LessOrEqual: return order <= 0;
                default: return order >= 0;
            }
        }

        public override string ToString()
        {
            string[] symbols = { "=", "<>", ">", "<", "<=", ">=" };
            return Wrap(LeftOperand) + " " + symbols[(int)OperatorType] + " " + Wrap(RightOperand);
        }
    }

    public enum GroupOperatorType
    {
        And,
        Or
    }

    public class GroupOperator : CriteriaOperator
    {
        public GroupOperator(GroupOperatorType type, params CriteriaOperator[] operands)
        {
            OperatorType = type;
            Operands = operands;
        }

        public GroupOperatorType OperatorType { get; }
        public CriteriaOperator[] Operands { get; }

        internal override object Eval(object target)
        {
            // Stops at the first operand that decides the result.
            bool isOr = OperatorType == GroupOperatorType.Or;
            foreach (CriteriaOperator operand in Operands)
            {
                if ((operand.Eval(target) is bool result && result) == isOr)
                {
                    return isOr;
                }
            }
            return !isOr;
        }

        public override string ToString()
        {
            return string.Join(OperatorType == GroupOperatorType.And ? " And " : " Or ", Operands.Select(o => o is GroupOperator ? "(" + o + ")" : o.ToString()));
        }
    }

    /// <summary>
    /// Only Not; the DevExpress enum also has BitwiseNot, Plus, Minus and IsNull.
    /// </summary>
    public enum UnaryOperatorType
    {
        Not
    }

    public class UnaryOperator : CriteriaOperator
    {
        public UnaryOperator(UnaryOperatorType type, CriteriaOperator operand)
        {
            OperatorType = type;
            Operand = operand;
        }

        public UnaryOperatorType OperatorType { get; }
        public CriteriaOperator Operand { get; }

        internal override object Eval(object target)
        {
            return Operand.Eval(target) is bool value ? !value : (object)null;
        }

        public override string ToString()
        {
            return "Not " + Wrap(Operand);
        }
    }

    /// <summary>The functions used in this project: CurrentUserId() and IsCurrentUserInRole('role').</summary>
    public class FunctionOperator : CriteriaOperator
    {
        const string CurrentUserId = "CurrentUserId", IsCurrentUserInRole = "IsCurrentUserInRole";

        /// <summary>Built by the parser once IsSupported has accepted the name and argument count.</summary>
        internal FunctionOperator(string functionName, CriteriaOperator[] operands)
        {
            FunctionName = string.Equals(functionName, CurrentUserId, StringComparison.OrdinalIgnoreCase) ? CurrentUserId : IsCurrentUserInRole;
            Operands = operands;
        }

        public string FunctionName { get; }
        public CriteriaOperator[] Operands { get; }

        /// <summary>
        /// Only these two names with these argument counts are accepted, while DevExpress also
        /// knows built-in functions such as Len, Upper or IsNull and any registered custom
        /// function.
        /// </summary>
        internal static bool IsSupported(string functionName, int operandCount)
        {
            return string.Equals(functionName, CurrentUserId, StringComparison.OrdinalIgnoreCase) && operandCount == 0
                || string.Equals(functionName, IsCurrentUserInRole, StringComparison.OrdinalIgnoreCase) && operandCount == 1;
        }

        internal override object Eval(object target)
        {
            if (FunctionName == CurrentUserId)
            {
                return DevExpress.ExpressApp.SecuritySystem.CurrentUserId;
            }
            return DevExpress.ExpressApp.SecuritySystem.IsCurrentUserInRole(Convert.ToString(Operands[0].Eval(target), CultureInfo.InvariantCulture));
        }

        public override string ToString()
        {
            return FunctionName + "(" + string.Join(", ", Operands.Select(o => o.ToString())) + ")";
        }
    }
}
