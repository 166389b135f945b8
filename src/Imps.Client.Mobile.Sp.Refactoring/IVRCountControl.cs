/*
 * Limits voice sends to three per rolling minute. Each accepted send adds an entry with the text
 * "0". A background thread adds one to every entry each second and drops an entry once it reaches
 * 60. IsExcessIVRCount refuses while three entries are still counting. The list is shared with
 * that thread, so both sides change it under its SyncRoot.
 */
using System;
using System.Collections;
using System.Threading;

namespace Imps.Client.Mobile.Sp.Refactoring
{
	/// <summary>
	/// 用于智能语音倒数功能中的倒数计数器
	/// </summary>
	public class IVRCountControl
	{
		private ArrayList _ivrCountingList;
		private static IVRCountControl _ivrCountingControl;

		private static int itemCount;

		/// <summary>
		/// One shared instance, created on first call.
		/// </summary>
		public static IVRCountControl GetIVRCountingInstance()
		{
			if( _ivrCountingControl == null)
			{
				_ivrCountingControl = new IVRCountControl();
			}
			return _ivrCountingControl;
		}

		private IVRCountControl()
		{
			itemCount = 0;
		}

		/// <summary>
		/// Returns true only when three entries are live; otherwise it records this send and
		/// returns false.
		/// </summary>
		public bool IsExcessIVRCount()
		{
			bool isExcess;
			//如果是第一次使用
			if (_ivrCountingList == null)
			{
				isExcess = false;
				_ivrCountingList = new ArrayList();
				AddIVR();
				StartCounting();
			}
			//如果用户用每分钟发送语音的话，超过了三条被禁止发送
			else if (_ivrCountingList.Count == 0) 
			{
				isExcess = false;
				AddIVR();
				StartCounting();
			}
			else if (_ivrCountingList.Count < 3) 
			{
				isExcess = false;
				AddIVR();
			}
			else
			{
				isExcess = true;
			}
			return isExcess;
		}

		private void StartCounting()
		{
			Thread t = new Thread(new ThreadStart(Counting));
			t.Start();
		}

		/// <summary>
		/// Ages are stored as strings and parsed each tick. An entry added as "0" climbs to 60 and
		/// is removed on the next tick, about a minute later. The loop ends once removals bring
		/// itemCount to 0. The list is walked backwards so that RemoveAt does not shift entries
		/// still to be visited.
		/// </summary>
		private void Counting()
		{
			itemCount = _ivrCountingList.Count;
			while(itemCount > 0)
			{
				lock(_ivrCountingList.SyncRoot)
				{
					for(int i=_ivrCountingList.Count-1; i>=0; i--)
					{
						int j = Int32.Parse(_ivrCountingList[i].ToString());
						if (j == 60)
						{
							_ivrCountingList.RemoveAt(i);
							itemCount = _ivrCountingList.Count;
						}
						else
						{
							j += 1;
							_ivrCountingList[i] = j.ToString();
						}
					}
				}
				Thread.Sleep(1000);
			}
		}

		private void AddIVR()
		{
			lock(_ivrCountingList.SyncRoot)
			{
				_ivrCountingList.Add("0");
				itemCount = _ivrCountingList.Count;
			}
		}
	}
}
