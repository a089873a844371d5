/*
 * Evaluates an infix expression of set unions and intersections over query result lists. Callers
 * build the expression one token at a time through AddOperand, AddOperation and AddBrace, which
 * append to the shared Tokens list and throw when a token cannot follow the one before it.
 * Evaluate then runs a precedence pass with one stack of operands and one of operators, and
 * intersection binds tighter than union. Operands are held as ArrayList and cast back to T for
 * each operation and for the final result.
 */
using IXVEVO.Server.MIK.Logger;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.Server.MIK.Report
{

    internal class Operand : IToken
	{
		public ArrayList QueryResult = new ArrayList();
	}

    internal class BraceToken : IToken
	{
		public BraceTokenType Brace = BraceTokenType.UDEFINED;
	}

    internal class Operator : IToken
	{
		public OperationType OpnType = OperationType.UDEFINED;
	}


    internal class ComplexOperation<T>
	{
		List<IToken> Tokens = new List<IToken>();

		/// <summary>
		/// Intersection ranks 2 and union 1. For A union B intersect C, the pending union is not
		/// applied when the intersection arrives, so the result is A union (B intersect C). Open
		/// braces rank 0, which stops the popping loop in Evaluate at them.
		/// </summary>
		int GetPrecedence(IToken token)
		{
			if (token is Operator)
			{
				OperationType o = ((Operator)token).OpnType;
				if (o == OperationType.UNION)
					return 1;
				if (o == OperationType.INTERSECTION)
					return 2;
			}
			return 0;
		}

		/// <summary>
		/// LINQ Intersect and Union use T's Equals and GetHashCode, drop duplicates and keep the
		/// order of the first list; any other operation type yields an empty list.
		/// </summary>
		List<T> ApplyOperation(Operand firstOperand, Operand secondOperand, OperationType op)
		{
			List<T> firstList = firstOperand.QueryResult.Cast<T>().ToList();
			List<T> secondList = secondOperand.QueryResult.Cast<T>().ToList();

			switch (op)
			{
				case OperationType.INTERSECTION:
					return firstList.Intersect(secondList).ToList();

				case OperationType.UNION:
					return firstList.Union(secondList).ToList();
			}
			return new List<T>();
		}

		bool IsOpenBrace(IToken token)
		{
			if (token is BraceToken && ((BraceToken)token).Brace == BraceTokenType.OPEN_BRACE)
				return true;
			return false;
		}

		bool IsClosedBrace(IToken token)
		{
			if (token is BraceToken && ((BraceToken)token).Brace == BraceTokenType.CLOSED_BRACE)
				return true;
			return false;
		}

		void PerformOperation(Stack<Operand> values, Stack<IToken> ops)
		{
			// The right operand is on top, so it is popped first and o1 becomes the left-hand
			// side.
			Operand o2 = values.Peek();
			values.Pop();

			Operand o1 = values.Peek();
			values.Pop();

			Operator op = (Operator)ops.Peek();
			ops.Pop();

			ArrayList retList = new ArrayList(ApplyOperation(o1, o2, op.OpnType));
			var operand = new Operand() { QueryResult = retList };

			values.Push(operand);
		}


		public void AddBrace(BraceTokenType braceType)
		{
			if (Tokens.Count > 0)
			{
				IToken lastToken = Tokens.Last();

				// A closing brace may only follow an operand or another closing brace, and an
				// opening brace may only follow an operator or another opening brace.
				if ((braceType == BraceTokenType.CLOSED_BRACE && (lastToken is Operand || IsClosedBrace(lastToken))) || ((braceType == BraceTokenType.OPEN_BRACE) && (lastToken is Operator || IsOpenBrace(lastToken))))
				{
					BraceToken token = new BraceToken() { Brace = braceType };
					Tokens.Add(token);
				}
				else
					throw new Exception("Wrong token insertion.");
			}
			else
			{
				// On an empty expression only an opening brace is accepted; a closing brace
				// throws.
				if (braceType == BraceTokenType.OPEN_BRACE)
				{
					BraceToken token = new BraceToken() { Brace = braceType };
					Tokens.Add(token);
				}
				else
					throw new Exception("Field does not exist.");
			}
		}

		public void AddOperand(List<T> list)
		{

			if (Tokens.Count > 0)
			{
				IToken lastToken = Tokens.Last();
				// An operand may start the expression or follow an operator or an opening brace;
				// the list is copied into a new ArrayList.
				if (lastToken is Operator || IsOpenBrace(lastToken))
				{
					ArrayList newList = new ArrayList(list);
					Operand token = new Operand() { QueryResult = newList };
					Tokens.Add(token);
				}
				else
					throw new Exception("Wrong token insertion.");
			}
			else
			{
				ArrayList newList = new ArrayList(list);
				Operand token = new Operand() { QueryResult = newList };
				Tokens.Add(token);
			}
		}

		public void AddOperation(OperationType opType)
		{
			if (Tokens.Count > 0)
			{
				IToken lastToken = Tokens.Last();
				// An operator needs an operand or a closing brace before it, so it can never come
				// first.
				if (lastToken is Operand || IsClosedBrace(lastToken))
				{
					Operator token = new Operator() { OpnType = opType };
					Tokens.Add(token);
				}
				else
					throw new Exception("Wrong token insertion.");
			}
			else
				throw new Exception("Wrong token insertion.");
		}

		/// <summary>
		/// Tokens is read but not cleared, so repeated calls evaluate the same expression again.
		/// With no tokens, the final values.Peek throws InvalidOperationException.
		/// </summary>
		public List<T> Evaluate()
		{
			int i;

			Stack<Operand> values = new Stack<Operand>();
			Stack<IToken> ops = new Stack<IToken>();

			for (i = 0; i < Tokens.Count; i++)
			{
				if (IsOpenBrace(Tokens[i]))
				{
					ops.Push(Tokens[i]);
				}
				else if (Tokens[i] is Operand)
				{
					values.Push((Operand)Tokens[i]);
				}
				else if (Tokens[i] is BraceToken && IsClosedBrace(Tokens[i]))
				{
					while (ops.Count() != 0 && (!IsOpenBrace(ops.Peek())))
					{
						PerformOperation(values, ops);
					}

					// Discards the opening brace that matches this closing one.
					ops.Pop();
				}
				else
				{
					// The >= test makes operators of equal rank apply left to right.
					while (ops.Count != 0 && GetPrecedence(ops.Peek()) >= GetPrecedence(Tokens[i]))
					{
						PerformOperation(values, ops);
					}

					ops.Push(Tokens[i]);

				}
			}

			// Applies whatever operators remain once all tokens are read.
			while (ops.Count != 0)
			{
				PerformOperation(values, ops);
			}
			return values.Peek().QueryResult.Cast<T>().ToList();
		}
	}
}
