// Stand-in for Unity's UnityEngine.Events.UnityEvent and UnityEvent<T0>: persistent (prefab) calls by method name, then listeners added in code.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
	/// <summary>A call a prefab names: a public instance method of the target, by name.</summary>
	[Serializable]
	public class PersistentCall
	{
		public Object m_Target;
		public string m_MethodName;
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

		[NonSerialized] private List<Delegate> m_Calls = new List<Delegate>();

		private List<Delegate> Calls
		{
			get
			{
				// A copy made without running the constructor has no runtime listeners yet.
				if (null == m_Calls)
				{
					m_Calls = new List<Delegate>();
				}
				return m_Calls;
			}
		}

		public void AddPersistentListener(Object target, string methodName)
		{
			m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = methodName });
		}

		protected void AddCall(Delegate call)
		{
			Calls.Add(call);
		}

		/// <summary>
		/// Runs the persistent calls and returns a snapshot of the runtime listeners for the caller
		/// to run next, as Unity orders them. A persistent target that was destroyed is skipped.
		/// </summary>
		protected Delegate[] InvokePersistentCalls(object[] args)
		{
			PersistentCall[] persistent = m_PersistentCalls.ToArray();
			for (int i = 0; i < persistent.Length; ++i)
			{
				InvokePersistent(persistent[i], args);
			}
			return Calls.ToArray();
		}

		private static void InvokePersistent(PersistentCall call, object[] args)
		{
			if (null == call || null == call.m_Target || string.IsNullOrEmpty(call.m_MethodName))
			{
				return;
			}

			MethodInfo method = FindMethod(call.m_Target.GetType(), call.m_MethodName, args);
			if (null == method)
			{
				Debug.LogError("UnityEvent: no public method " + call.m_MethodName + " taking the event's argument or none on " + call.m_Target.GetType().FullName);
				return;
			}

			try
			{
				method.Invoke(call.m_Target, 0 == method.GetParameters().Length ? null : args);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		/// <summary>Prefers the overload that takes the event's argument, else the one taking none.</summary>
		private static MethodInfo FindMethod(Type type, string name, object[] args)
		{
			MethodInfo noArgs = null;
			foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance))
			{
				if (method.Name != name)
				{
					continue;
				}
				ParameterInfo[] parameters = method.GetParameters();
				if (0 == parameters.Length)
				{
					noArgs = noArgs ?? method;
				}
				else if (parameters.Length == args.Length && 1 == args.Length
					&& (null == args[0] ? !parameters[0].ParameterType.IsValueType : parameters[0].ParameterType.IsInstanceOfType(args[0])))
				{
					return method;
				}
			}
			return noArgs;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			AddCall(call);
		}

		public void Invoke()
		{
			Delegate[] calls = InvokePersistentCalls(new object[0]);
			for (int i = 0; i < calls.Length; ++i)
			{
				((UnityAction)calls[i])();
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			AddCall(call);
		}

		public void Invoke(T0 arg0)
		{
			Delegate[] calls = InvokePersistentCalls(new object[] { arg0 });
			for (int i = 0; i < calls.Length; ++i)
			{
				((UnityAction<T0>)calls[i])(arg0);
			}
		}
	}
}
