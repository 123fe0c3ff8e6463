/*
 * Generic base for an integer amount kept within min and max (0 to int.MaxValue unless
 * overridden), with an onChange event; T is the concrete subclass so that Create can build it.
 */
using System;
using UnityEngine;

namespace Jalsato.Service.Noraneco.GameData
{
    [Serializable]
	public abstract class Resource<T> where T : Resource<T>, new()
	{
		public event Action<int> onChange;

		[SerializeField]
		private int amount_;

		public virtual int max
		{
			get
			{
				return int.MaxValue;
			}
		}

		public virtual int min
		{
			get
			{
				return 0;
			}
		}

		public int amount 
		{
            get { 
            	return amount_ ;
            }
            // Out-of-range values are dropped with a warning and the old amount stays; onChange
            // fires only when the stored value really changes.
            protected set {
            	if (value < this.min || value > this.max) {
				    Debug.LogWarning ("out of range. " + this.min + " < " + value + " < " + this.max);
				    return;
				}

				if (!this.amount_.Equals(value)) {
					this.amount_ = value;
					if (this.onChange != null) {
						this.onChange (this.amount_);
					}
				}
            }
        }

		/// <summary>
		/// If amount is out of range the setter ignores it, so the new object keeps 0.
		/// </summary>
		public static T Create(int amount)
		{
			T t = new T(); 
			t.Set(amount);
			return t;
		}

		public void Set(int amount)
		{
			this.amount = amount;
		}

		public void Add(int amount)
		{
			this.amount += amount;
		}

		public void Subtract(int amount)
		{
			this.amount -= amount;
		}
	}
}
