// Stand-in for the Oracle server's SQL dialect: rewrites Oracle SQL text into the PostgreSQL text
// that the orafce extension runs, by general Oracle rules only (binds, (+) outer joins, rownum = 1,
// rowid, sysdate, sequences, '' as NULL, also from TRIM, decode, inline views with no alias).
// Conversions that a function or operator can do are in stubs/oracle_setup.sql instead.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;

namespace Oracle.ManagedDataAccess.Client
{
    internal static class OracleSql
    {
        private enum Kind { Word, Quoted, String, Number, Bind, Symbol, Space, Group }

        private sealed class Node
        {
            public Kind Kind;
            public string Text;
            public List<Node> Items; // the nodes inside a Group's parentheses

            public Node(Kind toKind, string tcText, List<Node> toItems = null)
            {
                Kind = toKind;
                Text = tcText;
                Items = toItems;
            }

            public bool Is(string tcWord) => Kind == Kind.Word && string.Equals(Text, tcWord, StringComparison.OrdinalIgnoreCase);

            public bool IsSymbol(string tcSymbol) => Kind == Kind.Symbol && Text == tcSymbol;

            public IEnumerable<Node> Descendants()
            {
                yield return this;
                if (Items != null)
                    foreach (Node loChild in Items)
                        foreach (Node loNode in loChild.Descendants())
                            yield return loNode;
            }
        }

        private static readonly string[] ClauseWords = { "WHERE", "GROUP", "HAVING", "ORDER" };
        private static readonly string[] JoinWords = { "ON", "JOIN", "LEFT", "RIGHT", "INNER", "FULL", "CROSS", "NATURAL", "OUTER" };

        /// <summary>
        /// Rewrites tcSql for PostgreSQL and adds to toTarget the parameters that its placeholders
        /// take: by name when tlBindByName is set, else the i-th placeholder takes the i-th
        /// parameter.
        /// </summary>
        public static string Translate(string tcSql, List<OracleParameter> toParameters, bool tlBindByName, NpgsqlParameterCollection toTarget)
        {
            List<Node> loNodes = Parse(tcSql);
            Bind(loNodes, toParameters, tlBindByName, toTarget);
            int lnViews = 0;
            RewriteLevel(loNodes, ref lnViews);
            var loText = new StringBuilder();
            Write(loNodes, loText);
            return loText.ToString();
        }

        private static List<Node> Parse(string tcSql)
        {
            var loStack = new Stack<List<Node>>();
            var loCurrent = new List<Node>();
            int i = 0;
            int lnLength = tcSql.Length;
            while (i < lnLength)
            {
                char c = tcSql[i];
                char lcNext = i + 1 < lnLength ? tcSql[i + 1] : '\0';
                int lnStart = i;
                if (char.IsWhiteSpace(c) || (c == '-' && lcNext == '-') || (c == '/' && lcNext == '*'))
                {
                    // white space and comments (whose text may hold quotes) become one space
                    while (i < lnLength)
                    {
                        if (char.IsWhiteSpace(tcSql[i])) i++;
                        else if (tcSql[i] == '-' && i + 1 < lnLength && tcSql[i + 1] == '-')
                        {
                            int lnEnd = tcSql.IndexOf('\n', i);
                            i = lnEnd < 0 ? lnLength : lnEnd + 1;
                        }
                        else if (tcSql[i] == '/' && i + 1 < lnLength && tcSql[i + 1] == '*')
                        {
                            int lnEnd = tcSql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                            i = lnEnd < 0 ? lnLength : lnEnd + 2;
                        }
                        else break;
                    }
                    loCurrent.Add(new Node(Kind.Space, " "));
                    continue;
                }
                if (c == '\'')
                {
                    i++;
                    while (i < lnLength)
                    {
                        if (tcSql[i] == '\'' && i + 1 < lnLength && tcSql[i + 1] == '\'') i += 2;
                        else if (tcSql[i++] == '\'') break;
                    }
                    // Oracle takes the empty string for NULL
                    string lcString = tcSql.Substring(lnStart, i - lnStart);
                    loCurrent.Add(lcString == "''" ? new Node(Kind.Word, "NULL") : new Node(Kind.String, lcString));
                    continue;
                }
                if (c == '"')
                {
                    int lnEnd = tcSql.IndexOf('"', i + 1);
                    i = lnEnd < 0 ? lnLength : lnEnd + 1;
                    loCurrent.Add(new Node(Kind.Quoted, tcSql.Substring(lnStart, i - lnStart)));
                    continue;
                }
                if (char.IsDigit(c) || (c == '.' && char.IsDigit(lcNext)))
                {
                    while (i < lnLength && (char.IsDigit(tcSql[i]) || tcSql[i] == '.')) i++;
                    if (i < lnLength && (tcSql[i] == 'e' || tcSql[i] == 'E') && i + 1 < lnLength
                        && (char.IsDigit(tcSql[i + 1]) || ((tcSql[i + 1] == '+' || tcSql[i + 1] == '-') && i + 2 < lnLength && char.IsDigit(tcSql[i + 2]))))
                    {
                        i += 2;
                        while (i < lnLength && char.IsDigit(tcSql[i])) i++;
                    }
                    loCurrent.Add(new Node(Kind.Number, tcSql.Substring(lnStart, i - lnStart)));
                    continue;
                }
                if (char.IsLetter(c) || c == '_')
                {
                    while (i < lnLength && (char.IsLetterOrDigit(tcSql[i]) || tcSql[i] == '_' || tcSql[i] == '$' || tcSql[i] == '#')) i++;
                    loCurrent.Add(new Node(Kind.Word, tcSql.Substring(lnStart, i - lnStart)));
                    continue;
                }
                if (c == ':' && (char.IsLetterOrDigit(lcNext) || lcNext == '_'))
                {
                    i++;
                    while (i < lnLength && (char.IsLetterOrDigit(tcSql[i]) || tcSql[i] == '_' || tcSql[i] == '$' || tcSql[i] == '#')) i++;
                    loCurrent.Add(new Node(Kind.Bind, tcSql.Substring(lnStart + 1, i - lnStart - 1)));
                    continue;
                }
                if (c == '(')
                {
                    Match loOuter = Regex.Match(tcSql.Substring(i), @"^\(\s*\+\s*\)");
                    if (loOuter.Success)
                    {
                        i += loOuter.Length;
                        loCurrent.Add(new Node(Kind.Symbol, "(+)"));
                        continue;
                    }
                    i++;
                    loStack.Push(loCurrent);
                    loCurrent = new List<Node>();
                    continue;
                }
                if (c == ')' && loStack.Count > 0)
                {
                    i++;
                    var loGroup = new Node(Kind.Group, null, loCurrent);
                    loCurrent = loStack.Pop();
                    loCurrent.Add(loGroup);
                    continue;
                }
                string lcPair = tcSql.Substring(i, Math.Min(2, lnLength - i));
                i += lcPair == "<>" || lcPair == "!=" || lcPair == "<=" || lcPair == ">=" || lcPair == "||" || lcPair == "^=" || lcPair == "::" ? 2 : 1;
                loCurrent.Add(new Node(Kind.Symbol, tcSql.Substring(lnStart, i - lnStart)));
            }
            while (loStack.Count > 0)
            {
                // an unclosed parenthesis is left for the server to report
                var loGroup = new Node(Kind.Group, null, loCurrent);
                loCurrent = loStack.Pop();
                loCurrent.Add(loGroup);
            }
            return loCurrent;
        }

        /// <summary>Gives each placeholder, in the order of the text, the parameter it takes.</summary>
        private static void Bind(List<Node> toNodes, List<OracleParameter> toParameters, bool tlBindByName, NpgsqlParameterCollection toTarget)
        {
            var loByName = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            int lnPosition = 0;
            foreach (Node loNode in toNodes.SelectMany(n => n.Descendants()).Where(n => n.Kind == Kind.Bind).ToList())
            {
                string lcName = loNode.Text;
                OracleParameter loParameter;
                if (tlBindByName)
                {
                    if (loByName.TryGetValue(lcName, out string lcBound))
                    {
                        loNode.Text = lcBound;
                        continue;
                    }
                    loParameter = toParameters.FirstOrDefault(p => string.Equals((p.ParameterName ?? "").TrimStart(':'), lcName, StringComparison.OrdinalIgnoreCase));
                }
                else
                    loParameter = lnPosition < toParameters.Count ? toParameters[lnPosition++] : null;
                // The Oracle client raises an OracleException with ORA-01008; this stub throws an
                // InvalidOperationException carrying the same text.
                if (loParameter == null)
                    throw new InvalidOperationException("ORA-01008: not all variables bound");
                string lcTarget = "p" + toTarget.Count;
                toTarget.Add(loParameter.ToNpgsql(lcTarget));
                // Oracle's DATE holds whole seconds and subtracts to a number of days
                loNode.Text = loParameter.OracleDbType == OracleDbType.Date ? "CAST(@" + lcTarget + " AS oracle.date)" : "@" + lcTarget;
                if (tlBindByName) loByName[lcName] = loNode.Text;
            }
        }

        private static void Write(List<Node> toNodes, StringBuilder toText)
        {
            foreach (Node loNode in toNodes)
            {
                if (loNode.Kind == Kind.Group)
                {
                    toText.Append('(');
                    Write(loNode.Items, toText);
                    toText.Append(')');
                }
                else
                    toText.Append(loNode.Text);
            }
        }

        private static Node Raw(string tcText) => new Node(Kind.Word, tcText);

        private static Node Space() => new Node(Kind.Space, " ");

        private static int NextSignificant(List<Node> toNodes, int tnFrom)
        {
            for (int i = tnFrom; i < toNodes.Count; i++)
                if (toNodes[i].Kind != Kind.Space) return i;
            return -1;
        }

        private static List<Node> Trimmed(List<Node> toNodes) => toNodes.Where(n => n.Kind != Kind.Space).ToList();

        /// <summary>Splits toNodes at each node that tfSeparator picks, dropping the separators.</summary>
        private static List<List<Node>> Split(List<Node> toNodes, Func<Node, bool> tfSeparator)
        {
            var loParts = new List<List<Node>> { new List<Node>() };
            foreach (Node loNode in toNodes)
            {
                if (tfSeparator(loNode)) loParts.Add(new List<Node>());
                else loParts[loParts.Count - 1].Add(loNode);
            }
            return loParts;
        }

        private static List<Node> Join(IEnumerable<List<Node>> toParts, params Node[] toSeparator)
        {
            var loResult = new List<Node>();
            foreach (List<Node> loPart in toParts)
            {
                if (loResult.Count > 0) loResult.AddRange(toSeparator);
                loResult.AddRange(loPart);
            }
            return loResult;
        }

        /// <summary>Rewrites one parenthesis level, the levels inside it first.</summary>
        private static void RewriteLevel(List<Node> toNodes, ref int tnViews)
        {
            foreach (Node loNode in toNodes)
                if (loNode.Kind == Kind.Group) RewriteLevel(loNode.Items, ref tnViews);

            for (int i = 0; i < toNodes.Count; i++)
            {
                Node loNode = toNodes[i];
                bool llQualified = i > 0 && toNodes[i - 1].IsSymbol(".");
                int lnNext = NextSignificant(toNodes, i + 1);
                bool llCall = lnNext >= 0 && toNodes[lnNext].Kind == Kind.Group;
                // LOCALTIMESTAMP and CURRENT_TIMESTAMP are fixed at the start of the PostgreSQL
                // transaction, so every sysdate in one transaction gives the same value, where
                // Oracle reads the clock at each statement. A rowid becomes ctid, which changes
                // when the row is updated, unlike an Oracle ROWID.
                if (loNode.Is("sysdate") && !llQualified && !llCall)
                    toNodes[i] = Raw("CAST(LOCALTIMESTAMP(0) AS oracle.date)");
                else if (loNode.Is("systimestamp") && !llQualified && !llCall)
                    toNodes[i] = Raw("CURRENT_TIMESTAMP");
                else if (loNode.Is("rowid"))
                    toNodes[i] = Raw("ctid");
                else if (loNode.Is("nextval") && llQualified && i > 1 && toNodes[i - 2].Kind == Kind.Word)
                {
                    // seq.nextval becomes nextval('seq')
                    string lcSequence = toNodes[i - 2].Text;
                    // Only nextval is rewritten: seq.currval, which Oracle also accepts, goes to
                    // PostgreSQL as written.
                    toNodes.RemoveRange(i - 2, 2);
                    i -= 2;
                    toNodes[i] = Raw("nextval('" + lcSequence + "')");
                }
                else if ((loNode.Is("trim") || loNode.Is("ltrim") || loNode.Is("rtrim")) && !llQualified && llCall)
                {
                    // '' is NULL in Oracle, so a trim that comes out empty gives NULL
                    var loCall = toNodes.GetRange(i, lnNext - i + 1);
                    loCall.Add(Raw(", ''"));
                    toNodes.RemoveRange(i, lnNext - i + 1);
                    toNodes.InsertRange(i, new[] { Raw("NULLIF"), new Node(Kind.Group, null, loCall) });
                    i++;
                }
                else if (loNode.Is("decode") && !llQualified && llCall)
                {
                    List<Node> loCase = Decode(toNodes[lnNext].Items);
                    toNodes.RemoveRange(i, lnNext - i + 1);
                    toNodes.InsertRange(i, loCase);
                    i += loCase.Count - 1;
                }
            }

            // each SELECT of a UNION [ALL] is rewritten on its own
            var loSegments = new List<List<Node>> { new List<Node>() };
            var loOperators = new List<List<Node>>();
            foreach (Node loNode in toNodes)
            {
                List<Node> loSegment = loSegments[loSegments.Count - 1];
                // Only UNION starts a new segment: MINUS and INTERSECT, which Oracle also accepts,
                // stay inside the current segment and pass through as written, so the SELECT after
                // them gets no rewriting of its own.
                if (loNode.Is("UNION"))
                {
                    loOperators.Add(new List<Node> { loNode });
                    loSegments.Add(new List<Node>());
                }
                else if (loNode.Is("ALL") && loSegment.All(n => n.Kind == Kind.Space) && loOperators.Count > 0)
                {
                    loOperators[loOperators.Count - 1].AddRange(loSegment);
                    loOperators[loOperators.Count - 1].Add(loNode);
                    loSegment.Clear();
                }
                else loSegment.Add(loNode);
            }
            if (loSegments.Count > 1) loSegments.ForEach(TypelessNulls);
            var loResult = new List<Node>();
            for (int i = 0; i < loSegments.Count; i++)
            {
                if (i > 0) loResult.AddRange(loOperators[i - 1]);
                loResult.AddRange(RewriteSelect(loSegments[i], ref tnViews));
            }
            toNodes.Clear();
            toNodes.AddRange(loResult);
        }

        /// <summary>
        /// A NULL item of a SELECT DISTINCT in a set operation has no type of its own in Oracle,
        /// where PostgreSQL makes it text for the DISTINCT; the DISTINCT is taken on the other
        /// items' positions instead, the same rows since NULL is alike in every row.
        /// </summary>
        private static void TypelessNulls(List<Node> toNodes)
        {
            int lnSelect = NextSignificant(toNodes, 0);
            int lnDistinct = lnSelect < 0 || !toNodes[lnSelect].Is("SELECT") ? -1 : NextSignificant(toNodes, lnSelect + 1);
            if (lnDistinct < 0 || !toNodes[lnDistinct].Is("DISTINCT")) return;
            int lnFrom = toNodes.FindIndex(lnDistinct, n => n.Is("FROM"));
            if (lnFrom < 0) return;
            List<List<Node>> loItems = Split(toNodes.GetRange(lnDistinct + 1, lnFrom - lnDistinct - 1), n => n.IsSymbol(","));
            var loKept = new List<int>();
            for (int i = 0; i < loItems.Count; i++)
            {
                List<Node> loTerms = Trimmed(loItems[i]);
                // NULL, NULL alias or NULL AS alias
                if (!(loTerms.Count > 0 && loTerms.Count <= 3 && loTerms[0].Is("NULL") && loTerms.All(n => n.Kind == Kind.Word || n.Kind == Kind.Quoted)))
                    loKept.Add(i + 1);
            }
            if (loKept.Count > 0 && loKept.Count < loItems.Count)
                toNodes[lnDistinct].Text = "DISTINCT ON (" + string.Join(",", loKept) + ")";
        }

        /// <summary>decode(e, s1, r1, ..., d) as CASE; like Oracle, NULL matches NULL.</summary>
        private static List<Node> Decode(List<Node> toArguments)
        {
            List<List<Node>> loArguments = Split(toArguments, n => n.IsSymbol(","));
            var loCase = new List<Node> { Raw("CASE") };
            int i = 1;
            for (; i + 1 < loArguments.Count; i += 2)
            {
                loCase.AddRange(new[] { Raw(" WHEN "), new Node(Kind.Group, null, loArguments[0]), Raw(" IS NOT DISTINCT FROM "),
                    new Node(Kind.Group, null, loArguments[i]), Raw(" THEN "), new Node(Kind.Group, null, loArguments[i + 1]) });
            }
            if (i < loArguments.Count)
                loCase.AddRange(new[] { Raw(" ELSE "), new Node(Kind.Group, null, loArguments[i]) });
            // a space after END, as a word may follow the call directly: decode(..)else
            loCase.Add(Raw(" END "));
            return loCase;
        }

        /// <summary>
        /// Rewrites one SELECT of this level: names an inline view that has no alias, turns
        /// rownum = 1 into LIMIT 1 and (+) outer joins into LEFT JOINs.
        /// </summary>
        private static List<Node> RewriteSelect(List<Node> toNodes, ref int tnViews)
        {
            int lnFirst = NextSignificant(toNodes, 0);
            if (lnFirst < 0 || !toNodes[lnFirst].Is("SELECT")) return toNodes;
            int lnFrom = toNodes.FindIndex(n => n.Is("FROM"));
            if (lnFrom < 0) return toNodes;
            int lnFromEnd = toNodes.FindIndex(lnFrom, n => ClauseWords.Any(n.Is));
            if (lnFromEnd < 0) lnFromEnd = toNodes.Count;

            // an inline view with no alias gets one
            for (int i = lnFrom + 1; i < lnFromEnd; i++)
            {
                Node loNode = toNodes[i];
                if (loNode.Kind != Kind.Group) continue;
                int lnInner = NextSignificant(loNode.Items, 0);
                if (lnInner < 0 || !loNode.Items[lnInner].Is("SELECT")) continue;
                int lnNext = NextSignificant(toNodes, i + 1);
                if (lnNext < 0 || lnNext >= lnFromEnd || toNodes[lnNext].IsSymbol(",") || JoinWords.Any(toNodes[lnNext].Is))
                {
                    toNodes.InsertRange(i + 1, new[] { Space(), Raw("inline_view_" + (++tnViews)) });
                    lnFromEnd += 2;
                }
            }

            if (lnFromEnd == toNodes.Count || !toNodes[lnFromEnd].Is("WHERE")) return toNodes;
            int lnWhereEnd = toNodes.FindIndex(lnFromEnd + 1, n => ClauseWords.Any(n.Is));
            if (lnWhereEnd < 0) lnWhereEnd = toNodes.Count;
            List<Node> loWhere = toNodes.GetRange(lnFromEnd + 1, lnWhereEnd - lnFromEnd - 1);
            // With any OR in the WHERE, a rownum = 1 condition is not turned into LIMIT 1 and
            // reaches PostgreSQL as written, although Oracle accepts it there.
            if (loWhere.Any(n => n.Is("OR"))) return toNodes;

            // the conditions joined by AND, where the AND of a BETWEEN does not split
            var loConditions = new List<List<Node>> { new List<Node>() };
            bool llBetween = false;
            foreach (Node loNode in loWhere)
            {
                if (loNode.Is("BETWEEN")) llBetween = true;
                if (loNode.Is("AND") && !llBetween) loConditions.Add(new List<Node>());
                else
                {
                    if (loNode.Is("AND")) llBetween = false;
                    loConditions[loConditions.Count - 1].Add(loNode);
                }
            }

            bool llLimit = false;
            foreach (List<Node> loCondition in loConditions.ToList())
            {
                List<Node> loTerms = Trimmed(loCondition);
                if (loTerms.Count != 3) continue;
                // Only rownum = 1 becomes a LIMIT here; other caps such as rownum <= 10 or rownum
                // < 2, which Oracle also applies, pass through unchanged.
                if (!(loTerms[0].Is("rownum") && loTerms[1].IsSymbol("=") && loTerms[2].Kind == Kind.Number && loTerms[2].Text == "1")) continue;
                llLimit = true;
                loConditions.Remove(loCondition);
            }

            List<Node> loFrom = toNodes.GetRange(lnFrom + 1, lnFromEnd - lnFrom - 1);
            if (loConditions.Any(c => c.Any(n => n.Descendants().Any(d => d.IsSymbol("(+)")))))
                loFrom = OuterJoins(loFrom, loConditions) ?? loFrom;

            var loResult = toNodes.GetRange(0, lnFrom + 1);
            loResult.AddRange(loFrom);
            loResult.Add(Space());
            if (loConditions.Count > 0)
            {
                loResult.Add(Raw("WHERE "));
                loResult.AddRange(Join(loConditions, Raw(" AND ")));
            }
            loResult.AddRange(toNodes.GetRange(lnWhereEnd, toNodes.Count - lnWhereEnd));
            // LIMIT 1 goes after any ORDER BY, so the first row after sorting is kept, whereas
            // Oracle numbers rows before ORDER BY and keeps the first row fetched.
            if (llLimit) loResult.Add(Raw(" LIMIT 1"));
            return loResult;
        }

        /// <summary>
        /// Turns the comma joins of toFrom and the conditions marked (+) into LEFT JOINs: a table
        /// whose columns carry (+) is joined on all its marked conditions, after the tables they
        /// name. Returns null, leaving the text as it was, where that can't be done.
        /// </summary>
        private static List<Node> OuterJoins(List<Node> toFrom, List<List<Node>> toConditions)
        {
            if (toFrom.Any(n => JoinWords.Any(n.Is))) return null;
            List<List<Node>> loItems = Split(toFrom, n => n.IsSymbol(","));
            var loAliases = new List<string>();
            foreach (List<Node> loItem in loItems)
            {
                List<Node> loTerms = Trimmed(loItem);
                Node loLast = loTerms.LastOrDefault();
                if (loLast == null || !(loLast.Kind == Kind.Word || loLast.Kind == Kind.Quoted)) return null;
                loAliases.Add(loLast.Text.Trim('"'));
            }
            Func<string, int> loItemOf = tcAlias => loAliases.FindIndex(a => string.Equals(a, tcAlias, StringComparison.OrdinalIgnoreCase));

            var loOuter = new Dictionary<int, List<List<Node>>>();
            var loNeeds = new Dictionary<int, HashSet<int>>();
            foreach (List<Node> loCondition in toConditions.ToList())
            {
                var loMarked = new HashSet<int>();
                var loNamed = new HashSet<int>();
                MarkedTables(loCondition, loItemOf, loMarked, loNamed);
                if (loMarked.Count == 0) continue;
                // A (+) on a column with no table prefix gives -1 and stops the rewrite, though
                // Oracle resolves such a column from the one table that has it.
                if (loMarked.Count > 1 || loMarked.Contains(-1)) return null;
                int lnTable = loMarked.Single();
                if (!loOuter.ContainsKey(lnTable))
                {
                    loOuter[lnTable] = new List<List<Node>>();
                    loNeeds[lnTable] = new HashSet<int>();
                }
                loOuter[lnTable].Add(loCondition);
                loNeeds[lnTable].UnionWith(loNamed.Where(t => t >= 0 && t != lnTable));
                toConditions.Remove(loCondition);
            }

            var loPlaced = new HashSet<int>(Enumerable.Range(0, loItems.Count).Where(t => !loOuter.ContainsKey(t)));
            var loResult = Join(loPlaced.OrderBy(t => t).Select(t => loItems[t]), Raw(" CROSS JOIN "));
            while (loPlaced.Count < loItems.Count)
            {
                int lnNext = Enumerable.Range(0, loItems.Count).FirstOrDefault(t => !loPlaced.Contains(t) && loNeeds[t].IsSubsetOf(loPlaced));
                if (loPlaced.Contains(lnNext) || !loNeeds[lnNext].IsSubsetOf(loPlaced)) return null;
                loResult.Add(Raw(" LEFT JOIN "));
                loResult.AddRange(loItems[lnNext]);
                loResult.Add(Raw(" ON "));
                loResult.AddRange(Join(loOuter[lnNext], Raw(" AND ")));
                loPlaced.Add(lnNext);
            }
            return loResult;
        }

        /// <summary>
        /// Collects the FROM items whose columns carry (+) in toNodes (-1 for a column with no
        /// table named) and the items that its columns name; removes the (+) marks.
        /// </summary>
        private static void MarkedTables(List<Node> toNodes, Func<string, int> tfItemOf, HashSet<int> toMarked, HashSet<int> toNamed)
        {
            for (int i = 0; i < toNodes.Count; i++)
            {
                Node loNode = toNodes[i];
                if (loNode.Kind == Kind.Group) MarkedTables(loNode.Items, tfItemOf, toMarked, toNamed);
                if ((loNode.Kind == Kind.Word || loNode.Kind == Kind.Quoted) && i + 2 < toNodes.Count && toNodes[i + 1].IsSymbol("."))
                    toNamed.Add(tfItemOf(loNode.Text.Trim('"')));
                if (!loNode.IsSymbol("(+)")) continue;
                int lnColumn = i - 1;
                while (lnColumn >= 0 && toNodes[lnColumn].Kind == Kind.Space) lnColumn--;
                bool llQualified = lnColumn >= 2 && toNodes[lnColumn - 1].IsSymbol(".");
                toMarked.Add(llQualified ? tfItemOf(toNodes[lnColumn - 2].Text.Trim('"')) : -1);
                toNodes.RemoveAt(i--);
            }
        }
    }
}
