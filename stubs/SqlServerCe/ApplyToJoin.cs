// Stand-in for SQL Server Compact's CROSS APPLY and OUTER APPLY, which SQLite (and System.Data.SQLite.EF6's SQL
// generator) lacks: SqlCeProviderServices hands each query tree through this visitor before SQLite's provider
// writes its SQL. An apply whose apply side is correlated with its input only by equalities (outer column =
// inner column) in Filter predicates, as EF's Include queries give, is a join: the equalities are taken out of
// the Filters, the inner column is carried up (as an expression through Filter, Sort and joins, as an extra
// column through Project and UnionAll), and the apply becomes an InnerJoin (CrossApply) or LeftOuterJoin
// (OuterApply) on outer column = inner column. The bindings keep their variable names, so the result row keeps
// its columns and their order. An apply of any other shape is left as it is.
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Common.CommandTrees.ExpressionBuilder;
using System.Data.Entity.Core.Metadata.Edm;
using System.Linq;

namespace System.Data.Entity.SqlServerCompact
{
	sealed class ApplyToJoin : DefaultExpressionVisitor
	{
		// A correlation: the outer side's expression and the inner side's, over an element of the inner input.
		sealed class Key
		{
			public DbExpression Outer;
			public Func<DbExpression, DbExpression> Inner;
		}

		int columns;

		public static DbCommandTree Rewrite(DbCommandTree tree)
		{
			var query = tree as DbQueryCommandTree;
			if (query == null) return tree;
			DbExpression result = new ApplyToJoin().VisitExpression(query.Query);
			return ReferenceEquals(result, query.Query) ? tree : new DbQueryCommandTree(query.MetadataWorkspace, query.DataSpace, result, true, query.UseDatabaseNullSemantics, query.DisableFilterOverProjectionSimplificationForCustomFunctions);
		}

		public override DbExpression Visit(DbApplyExpression expression)
		{
			var apply = (DbApplyExpression)base.Visit(expression);
			List<Key> keys;
			DbExpression right = Decorrelate(apply.Apply.Expression, apply.Input.VariableName, out keys);
			if (right == null || keys.Count == 0) return apply;
			DbExpressionBinding binding = right.BindAs(apply.Apply.VariableName);
			DbExpression condition = keys.Select(k => (DbExpression)k.Outer.Equal(k.Inner(binding.Variable))).Aggregate((a, b) => a.And(b));
			return apply.ExpressionKind == DbExpressionKind.CrossApply ? apply.Input.InnerJoin(binding, condition) : apply.Input.LeftOuterJoin(binding, condition);
		}

		// The expression without its correlation with the variable outer, and the correlations taken out; null when
		// the expression has another shape.
		DbExpression Decorrelate(DbExpression e, string outer, out List<Key> keys)
		{
			keys = new List<Key>();
			if (!Refers(e, outer)) return e;
			List<Key> left, right;
			switch (e.ExpressionKind)
			{
				case DbExpressionKind.Filter:
				{
					var filter = (DbFilterExpression)e;
					DbExpression input = Decorrelate(filter.Input.Expression, outer, out left);
					if (input == null) return null;
					DbExpressionBinding b = input.BindAs(filter.Input.VariableName);
					keys.AddRange(left);
					var kept = new List<DbExpression>();
					foreach (DbExpression c in Conjuncts(Replace(filter.Predicate, b)))
					{
						var equal = c as DbComparisonExpression;
						if (!Refers(c, outer)) kept.Add(c);
						else if (equal == null || c.ExpressionKind != DbExpressionKind.Equals) return null;
						else if (!Refers(equal.Left, b.VariableName) && !Refers(equal.Right, outer)) keys.Add(Correlation(equal.Left, equal.Right, b.VariableName));
						else if (!Refers(equal.Right, b.VariableName) && !Refers(equal.Left, outer)) keys.Add(Correlation(equal.Right, equal.Left, b.VariableName));
						else return null;
					}
					return kept.Count == 0 ? input : b.Filter(kept.Aggregate((x, y) => x.And(y)));
				}
				case DbExpressionKind.Sort:
				{
					var sort = (DbSortExpression)e;
					DbExpression input = Decorrelate(sort.Input.Expression, outer, out left);
					if (input == null || sort.SortOrder.Any(s => Refers(s.Expression, outer))) return null;
					DbExpressionBinding b = input.BindAs(sort.Input.VariableName);
					keys.AddRange(left);
					return b.Sort(sort.SortOrder.Select(s => String.IsNullOrEmpty(s.Collation) ? (s.Ascending ? Replace(s.Expression, b).ToSortClause() : Replace(s.Expression, b).ToSortClauseDescending())
						: s.Ascending ? Replace(s.Expression, b).ToSortClause(s.Collation) : Replace(s.Expression, b).ToSortClauseDescending(s.Collation)));
				}
				case DbExpressionKind.Project:
				{
					var project = (DbProjectExpression)e;
					DbExpression input = Decorrelate(project.Input.Expression, outer, out left);
					if (input == null || Refers(project.Projection, outer) || !(project.Projection is DbNewInstanceExpression) || !(project.Projection.ResultType.EdmType is RowType)) return null;
					DbExpressionBinding b = input.BindAs(project.Input.VariableName);
					var row = (DbNewInstanceExpression)Replace(project.Projection, b);
					List<KeyValuePair<string, DbExpression>> items = ((RowType)project.Projection.ResultType.EdmType).Properties.Select((p, i) => new KeyValuePair<string, DbExpression>(p.Name, row.Arguments[i])).ToList();
					return b.Project(DbExpressionBuilder.NewRow(items.Concat(Columns(left, b.Variable, keys))));
				}
				case DbExpressionKind.UnionAll:
				{
					var union = (DbBinaryExpression)e;
					DbExpression l = Decorrelate(union.Left, outer, out left), r = Decorrelate(union.Right, outer, out right);
					if (l == null || r == null || left.Count != right.Count || left.Where((k, i) => Path(k.Outer) == null || Path(k.Outer) != Path(right[i].Outer)).Any() || !(l.ResultType.EdmType is CollectionType) || !(((CollectionType)l.ResultType.EdmType).TypeUsage.EdmType is RowType)) return null;
					int first = columns;
					l = WithColumns(l, left, keys);
					columns = first;
					keys.Clear();
					return l.UnionAll(WithColumns(r, right, keys));
				}
				case DbExpressionKind.InnerJoin:
				case DbExpressionKind.LeftOuterJoin:
				{
					var join = (DbJoinExpression)e;
					DbExpression l = Decorrelate(join.Left.Expression, outer, out left), r = Decorrelate(join.Right.Expression, outer, out right);
					if (l == null || r == null || Refers(join.JoinCondition, outer) || right.Count > 0 && e.ExpressionKind != DbExpressionKind.InnerJoin) return null;
					DbExpressionBinding lb = l.BindAs(join.Left.VariableName), rb = r.BindAs(join.Right.VariableName);
					DbExpression condition = Replace(Replace(join.JoinCondition, lb), rb);
					keys.AddRange(left.Select(k => new Key { Outer = k.Outer, Inner = x => k.Inner(x.Property(lb.VariableName)) }));
					keys.AddRange(right.Select(k => new Key { Outer = k.Outer, Inner = x => k.Inner(x.Property(rb.VariableName)) }));
					return e.ExpressionKind == DbExpressionKind.InnerJoin ? lb.InnerJoin(rb, condition) : lb.LeftOuterJoin(rb, condition);
				}
			}
			return null;
		}

		// Each row of input with the inner sides of its correlations as extra columns.
		DbExpression WithColumns(DbExpression input, List<Key> correlations, List<Key> keys)
		{
			DbExpressionBinding b = input.BindAs("ApplyToJoin" + columns);
			var row = (RowType)((CollectionType)input.ResultType.EdmType).TypeUsage.EdmType;
			return b.Project(DbExpressionBuilder.NewRow(row.Properties.Select(p => new KeyValuePair<string, DbExpression>(p.Name, b.Variable.Property(p.Name))).Concat(Columns(correlations, b.Variable, keys))));
		}

		// The extra columns that carry the correlations' inner sides over element; keys gets the correlations over them.
		List<KeyValuePair<string, DbExpression>> Columns(List<Key> correlations, DbExpression element, List<Key> keys)
		{
			var items = new List<KeyValuePair<string, DbExpression>>();
			foreach (Key k in correlations)
			{
				string name = "ApplyKey" + columns++;
				items.Add(new KeyValuePair<string, DbExpression>(name, k.Inner(element)));
				keys.Add(new Key { Outer = k.Outer, Inner = x => x.Property(name) });
			}
			return items;
		}

		// The outer side's column as "variable.property...", so that both sides of a union are seen to join on it.
		static string Path(DbExpression e)
		{
			var property = e as DbPropertyExpression;
			if (property != null) return Path(property.Instance) == null ? null : Path(property.Instance) + "." + property.Property.Name;
			var variable = e as DbVariableReferenceExpression;
			return variable == null ? null : variable.VariableName;
		}

		static Key Correlation(DbExpression outer, DbExpression inner, string variable)
		{
			return new Key { Outer = outer, Inner = x => inner.Accept(new Substitution(variable, x)) };
		}

		static DbExpression Replace(DbExpression e, DbExpressionBinding binding)
		{
			return e.Accept(new Substitution(binding.VariableName, binding.Variable));
		}

		static IEnumerable<DbExpression> Conjuncts(DbExpression e)
		{
			var and = e as DbAndExpression;
			return and == null ? new[] { e } : Conjuncts(and.Left).Concat(Conjuncts(and.Right));
		}

		static bool Refers(DbExpression e, string variable)
		{
			var finder = new Finder { Variable = variable };
			finder.VisitExpression(e);
			return finder.Found;
		}

		sealed class Finder : BasicExpressionVisitor
		{
			public string Variable;
			public bool Found;

			public override void Visit(DbVariableReferenceExpression expression) { Found |= expression.VariableName == Variable; }
		}

		// Puts value for every reference to the variable; property accesses over it are rebuilt by name.
		sealed class Substitution : DefaultExpressionVisitor
		{
			readonly string variable;
			readonly DbExpression value;

			public Substitution(string variable, DbExpression value) { this.variable = variable; this.value = value; }

			public override DbExpression Visit(DbVariableReferenceExpression expression) { return expression.VariableName == variable ? value : expression; }
		}
	}
}
