/*
 * Base for an incremental pool filler: Setup stores the target count, passes the cap to the pool
 * through SetPoolMaxNumber and stores the batch speed, and Pooling then runs from Update only
 * between Pool and Stop.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	public abstract class AssetPooler
	{
		[SerializeField]
		private bool isPooling;

		[SerializeField]
		protected int poolNumber;

		[SerializeField]
		protected int poolSpeed;

		[SerializeField]
		protected int currentPoolNumber;

		protected abstract void Pooling();

		protected abstract void SetPoolMaxNumber(int num);

		protected AssetPooler()
		{
		}

		public void Update()
		{
			// This class is not a MonoBehaviour, so Update only runs when an owner calls it each
			// frame.
			if (this.isPooling)
			{
				this.Pooling();
			}
		}

		public void Setup(int num, int limit, int speed)
		{
			this.SetPoolNumber(num);
			this.SetPoolMaxNumber(limit);
			this.ChangeSpeed(speed);
		}

		public void ChangeSpeed(int speed)
		{
			this.poolSpeed = speed;
		}

		private void SetPoolNumber(int num)
		{
			this.poolNumber = num;
		}

		public void Pool()
		{
			this.isPooling = true;
		}

		public virtual void Stop()
		{
			this.isPooling = false;
		}

		public void Destroy()
		{
			this.Stop();
		}

		public bool IsPooling()
		{
			return this.isPooling;
		}
	}
}
