/*
 * Typed front end to the string-keyed Messenger. Each enum value is turned into its member name
 * with ToString, and the message is broadcast, listened to or removed under that name. Because
 * only the name is used, same-named members of different enum types share one channel. Listeners
 * take no arguments.
 */
using UnityEngine;
using System;

namespace BBreaker
{
	/*
	* \class       EventMessenger
	* \brief       For broadcasting & listening event.
	*/
	public static class EventMessenger
	{
		/// <summary>
		/// The constraint also admits non-enum structs such as int, so those are rejected at run
		/// time with ArgumentException.
		/// </summary>
		public static void Broadcast <T>(T message, MessengerMode mode = MessengerMode.DONT_REQUIRE_LISTENER) where T : struct, IConvertible
		{
			if (!typeof(T).IsEnum) {
				throw new ArgumentException("T must be an enumerated type");
			}

			Messenger.Broadcast (message.ToString(), mode);
		}

		public static void AddListener<T>(T message, System.Action action) where T : struct, IConvertible
		{
			if (!typeof(T).IsEnum) {
				throw new ArgumentException("T must be an enumerated type");
			}

			Messenger.AddListener (message.ToString(), action);
		}

		public static void RemoveListener<T>(T message, System.Action action) where T : struct, IConvertible
		{
			if (!typeof(T).IsEnum) {
				throw new ArgumentException("T must be an enumerated type");
			}

			Messenger.RemoveListener (message.ToString (), action);
		}

		/// <summary>
		/// Message overloads let callers leave out the type argument.
		/// </summary>
		public static void Broadcast (Message message, MessengerMode mode = MessengerMode.DONT_REQUIRE_LISTENER)
		{
			Broadcast<Message> (message, mode);
		}

		public static void AddListener(Message message, System.Action action)
		{
			AddListener<Message> (message, action);
		}

		public static void RemoveListener(Message message, System.Action action)
		{
			RemoveListener<Message> (message, action);
		}
	}
}
