/*
 * Evaluates a flat infix expression of lists joined by logical operators, where
 * ConditionSelectionGroup tokens mark bracketed sub-expressions. Callers append operands,
 * operators and markers in order through the Add overloads. Evaluate2 collapses each marked group
 * into one list by evaluating it in a fresh instance, then Evaluate intersects the lists around
 * each And and unions whatever remains. Operands are expected at even positions and operators at
 * odd ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.Server.MIK.Report
{
   internal class ListExpression<T>
   {
       /// <summary>
       /// Operands, operators and group markers in insertion order; both evaluation methods rewrite
       /// this list in place.
       /// </summary>
       ArrayList tokens = new ArrayList();

       internal void Add(List<T> list)
       {
           this.tokens.Add(list);
       }

       internal void Add(LogicalOperator condition)
       {
           this.tokens.Add(condition);
       }

       internal void Add(ConditionSelectionGroup group)
       {
           this.tokens.Add(group);
       }

       void SetExpression(System.Collections.ArrayList expression) 
       {
           this.tokens.Clear();
           foreach (object o in expression) 
           {
               this.tokens.Add(o);
           }
       }

       /// <summary>
       /// Copies tokens from start up to, but not including, the next ConditionSelectionGroup; when
       /// none follows, indexing past the end throws, and the caught exception ends the copy with
       /// what was gathered so far.
       /// </summary>
       ArrayList BuildExpression(System.Collections.ArrayList expression, int start)
       {
           System.Collections.ArrayList arrary = new ArrayList();
           try {

               for (int i = 0; i < expression.Count; i++) 
               {
                   if (expression[start + i].GetType() == typeof(ConditionSelectionGroup)) 
                   {
                       break;
                   }
                   arrary.Add(expression[start +i]);
               }
           }
           catch(Exception)
           {
           }
           return arrary;
       }

       /// <summary>
       /// Overwrites the opening marker with result and removes the endIndex - startIndex tokens
       /// after it, which are the group's contents and its closing marker.
       /// </summary>
       void ReplaceSubExpressionWithResult(List<T> result, int startIndex, int endIndex, ref System.Collections.ArrayList expression)
       {
           expression[startIndex] = result;
           try
           {
               for (int i = startIndex + 1; i <= endIndex; i++ ) 
               {
                   expression.RemoveAt(startIndex + 1);
               }
           }
           catch(Exception)
           {
           }
       }

       internal List<T> Evaluate()
       {
           bool anyIntersections;
           do
           {
               anyIntersections = false;
               // Each And at odd index j merges its two neighbours into their intersection, e.g.
               // [A, And, B, Or, C] becomes [A∩B, Or, C]. A merge shifts later tokens, so the loop
               // can step over the next operator, and the outer loop repeats until a pass merges
               // nothing.
               for (int j = 1; j < tokens.Count; j += 2 )
               {
                   if ((LogicalOperator)tokens[j] == LogicalOperator.And)
                   {
                       var list1 = tokens[j - 1] as List<T>;
                       var list2 = tokens[j + 1] as List<T>;
                       var intersection = list1.Intersect(list2).ToList();
                       tokens.RemoveRange(j, 2);
                       tokens.RemoveAt(j - 1);
                       tokens.Insert(j - 1, intersection);
                       anyIntersections = true;
                   }
               }         
           }
           while (tokens.Count != 1 && anyIntersections != false);


           if (tokens.Count == 1)
           {
               return tokens[0] as List<T>;
           }

           var lists = new List<List<T>>();

           // Any operator still left is treated as union: the operands on both sides of each one
           // are gathered, so [X, Or, C] yields X∪C. An empty token list makes First throw.
           for (int i = 1; i < tokens.Count - 1; i += 2 )
           {
               lists.Add(tokens[i - 1] as List<T>);
               lists.Add(tokens[i + 1] as List<T>);
           }

           var result = lists.Skip(1)
               .Aggregate(new HashSet<T>(lists.First()), (h, e) => { h.UnionWith(e); return h; }).ToList();
           
           return result;
       }

       internal List<T> Evaluate2()
       {
            for (; ; )
            {               
                var count = tokens.Count;
                var replaced = false;
                // Finds the first group marker, evaluates the tokens up to the next marker in a
                // fresh instance and splices the result in. Scanning restarts from the front
                // because the indices have shifted, and stops once no marker remains.
                for (var i = 0; i < count; i++)
                {
                    if (tokens[i].GetType() == typeof(ConditionSelectionGroup))
                    {
                        var sub = BuildExpression(tokens, i + 1);
                        var length = sub.Count;
                        ListExpression<T> expr = new ListExpression<T>();
                        expr.SetExpression(sub);
                        var result = expr.Evaluate();
                        ReplaceSubExpressionWithResult(result, i, i + length + 1, ref tokens);
                        replaced = true;
                        break;
                    }
                }
                if (!replaced)
                {
                    break;
                }
            }
            // Only lists and operators remain here, so the LogicalOperator casts in Evaluate hold.
            return Evaluate();
       }
   }

}
