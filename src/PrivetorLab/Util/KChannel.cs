using System.Collections.Generic;

namespace PrivetorLab.Util
{
	// a set of queues; Pop hands out the oldest valid item
	public class KChannel<T>
	{
		private readonly Queue<KeyValuePair<long, T>>[] _queues;
		private long _seq;

		public KChannel(int queueNumber)
		{
			_queues = new Queue<KeyValuePair<long, T>>[queueNumber];
			for (int i = 0; i < queueNumber; i++)
			{
				_queues[i] = new Queue<KeyValuePair<long, T>>();
			}
		}

		protected virtual bool isValidData(T t, int idx)
		{
			return true;
		}

		public void Push(T item, int queueIdx)
		{
			_queues[queueIdx].Enqueue(new KeyValuePair<long, T>(_seq++, item));
		}

		// allQueues: take the oldest item of every queue, not only of queueIdx; invalid items are dropped
		public T Pop(int queueIdx, bool allQueues)
		{
			while (true)
			{
				int best = -1;
				for (int i = 0; i < _queues.Length; i++)
				{
					if ((allQueues || i == queueIdx) && _queues[i].Count > 0 && (best < 0 || _queues[i].Peek().Key < _queues[best].Peek().Key))
					{
						best = i;
					}
				}
				if (best < 0)
				{
					return default(T);
				}
				T item = _queues[best].Dequeue().Value;
				if (isValidData(item, best))
				{
					return item;
				}
			}
		}
	}
}
