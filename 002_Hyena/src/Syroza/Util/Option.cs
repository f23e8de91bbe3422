using System;

namespace Syroza.Util
{
	/// <summary>
	/// Non-generic entry points, so T is inferred from the argument.
	/// </summary>
	public static class Option
	{
		/// <summary>
		/// Returns an <code>Option</code> instance containing the given non-null reference.
		/// </summary>
		/// <param name="value">The value to wrap in an Option.</param>
		/// <typeparam name="T">The type of the value to wrap into an Option.</typeparam>
		/// <returns>A new Option containing the provided value.</returns>
		public static Option<T> Of<T> (T value)
		{
			return Option<T>.Of (value);
		}
		
		/// <summary>
		/// Returns an Option instance with no contained value.
		/// </summary>
		/// <typeparam name="T">The inner value type for the Option instance.</typeparam>
		/// <returns>An empty Option instance.</returns>
		public static Option<T> Absent<T>()
		{
			return Option<T>.Absent();
		}

		/// <summary>
		/// Converts a nullable reference type to an Option type.
		/// </summary>
		/// <typeparam name="T">The reference type after conversion.</typeparam>
		/// <param name="value">The value to wrap into the Option type.</param>
		/// <returns>An Option instance containing the parameter value if it was non-null reference or a None object if it was a null reference.</returns>
		public static Option<T> FromNullable<T> (T value) where T : class
		{
			return Option<T>.FromNullable (value);
		}
	}

	public abstract class Option<T>
	{
		/// <summary>
		/// Returns the contained reference value.
		/// </summary>
		/// <exception cref="InvalidOperationException">If no value is contained (i.e. <see cref="Option{T}.Absent()" /> was used).</exception>
		public abstract T Value { get; }

		/// <summary>
		/// Tells whether the Option class instance has a valid reference value.
		/// </summary>
		public abstract bool IsPresent { get; }

		/// <summary>
		/// Returns the reference value if it is not a null reference, otherwise returns the default value.
		/// </summary>
		/// <param name="defaultValue">The value to return if the reference is a null reference.</param>
		/// <returns>The wrapped value if one is present, or the default value provided in the paameter.</returns>
		public T ValueOrDefault (T defaultValue = default(T))
		{
			// Never throws, unlike Value on an absent instance.
			return IsPresent ? Value : defaultValue;
		}
		
		/// <summary>
		/// Returns the type instance on which the method was called if it was not wrapping null; otherwise returns another type instance.
		/// </summary>
		/// <power-tips>
		/// This method is helpful is if you have two different methods to get an Option instance, the first of which might return null.
		/// </power-tips>
		/// <param name="secondChoice">The type to fall back to in the case that the current type instance is not containing a reference.</param>
		/// <exception cref="ArgumentNullException">If <paramref name="secondChoice"/> is null.</exception>
		/// <return>An Option instance containing either the same value, or the value supplied in the parameter</return>
		public Option<T> Or (Option<T> secondChoice)
		{
			Conditions.CheckNotNull (secondChoice, "secondChoice");
			// Returns this same instance when present, not a copy.
			return IsPresent ? this : secondChoice;
		}
		
		
		/// <summary>
		/// Returns an <code>Option</code> instance containing the given non-null reference.
		/// </summary>
		/// <param name="value">The value to wrap in an Option.</param>
		/// <returns>A new Option containing the provided value.</returns>
		public static Option<T> Of (T value)
		{
			// Performs no null check: Of(null) gives a present Option whose Value is null.
			// FromNullable maps null to absent.
			return new Some (value);
		}

		/// <summary>
		/// Returns an Option instance with no contained value.
		/// </summary>
		/// <returns>An empty Option instance.</returns>
		public static Option<T> Absent()
		{
			// Each call allocates a new None, but all None instances compare equal.
			return new None();
		}

		/// <summary>
		/// Converts a nullable reference type to an Option type.
		/// </summary>
		/// <typeparam name="TNullable">The reference type after conversion.</typeparam>
		/// <param name="value">The value to wrap into the Option type.</param>
		/// <returns>An Option instance containing the parameter value if it was non-null reference or a None object if it was a null reference.</returns>
		public static Option<T> FromNullable<TNullable> (TNullable value) where TNullable : class, T
		{
			// TNullable is constrained to class, so this is a plain reference test.
			if (value == null)
				return new None();
			return new Some (value);
		}

		class None : Option<T>
		{
			public None ()
			{
			}

			public override T Value {
				get { throw new InvalidOperationException ("Missing value!"); }
			}

			public override bool IsPresent {
				get { return false; }
			}

			/// <summary>
			/// The constant hash stays consistent with Equals, which treats every None as equal.
			/// </summary>
			public override int GetHashCode ()
			{
				return 0;
			}

			public override bool Equals (object obj)
			{
				// Matches only None of the same T. A None for another T is a different nested
				// type.
				return obj as None != null;
			}
		}

		/// <summary>
		/// Equals is not overridden, so two Some instances compare by reference even when their
		/// values are equal.
		/// </summary>
		class Some : Option<T>
		{
			readonly T value;

			public Some (T value)
			{
				this.value = value;
			}

			public override T Value {
				get { return value; }
			}

			public override bool IsPresent {
				get { return true; }
			}
		}
	}
}
