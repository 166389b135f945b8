/*
 * Restores phone contacts through the PoomApi contact store using a snapshot and a final cleanup.
 * The constructor opens the store and throws if that fails; Dispose closes it. BeginRestore
 * records the ID of every contact already on the device, CreateEmptyContact adds contacts during
 * the restore, and EndRestore deletes either the recorded old contacts (commit) or every contact
 * not in the snapshot (rollback). BeginRestore must run before EndRestore, because both delete
 * paths read m_list_old.
 */
using System;
using System.Collections;

using Imps.Client.Mobile.Controls;
using Imps.Client.Mobile.Utility;
using System.Diagnostics;
using Imps.Client.Mobile.Utility.Poom;
using Imps.Client.Mobile.Api.Poom;

namespace Imps.Client.Mobile.Sp.ContactBackup
{
	public class CPhoneContactRestore : IRestore
	{
		/// <summary>
		/// IDs of the contacts present when BeginRestore ran; null until then.
		/// </summary>
		ArrayList m_list_old;
		int m_version;
		public CPhoneContactRestore() 
		{
			// Major OS version; 5 or higher selects PhoneContact5NV in CreateEmptyContact,
			// anything lower selects PhoneContact4NV.
			m_version = Environment.OSVersion.Version.Major;
			if(!PoomApi.OpenPoom(IntPtr.Zero))
				throw new Exception();

		}

		public void Dispose()
		{
			PoomApi.ClosePoom();
		}
		public override IPhoneContactNV CreateEmptyContact()
		{
			IntPtr contact = PoomApi.AddContact();
			Debug.Assert(contact!= IntPtr.Zero);

            if (m_version >= 5)
                return new PhoneContact5NV(contact);
            else
                return new PhoneContact4NV(contact);
		}

		bool _DeleteOld()
		{
			for(int i = 0; i< m_list_old.Count; i++)
			{
				int id = (int) m_list_old[i];
				IntPtr contact = PoomApi.GetContact_ByID( id);
				PoomApi.DeleteContact(contact);
				PoomApi.ReleaseContact(contact);
			}
			return true;
		}

		/// <summary>
		/// Rebuilds the full ID set from the store, then removes the snapshot IDs, leaving only
		/// contacts added since BeginRestore.
		/// </summary>
		Hashtable _GetAllNewID()
		{
			int nCount = PoomApi.GetContactsCount();
			Hashtable list  = new Hashtable( nCount );
			// The store is indexed from 1 to the count, inclusive.
			for(int i = 1; i<= nCount; i++)
			{
				
				IntPtr contact = PoomApi.GetContact(i);
				Debug.Assert(contact!= IntPtr.Zero);
				int id = PoomApi.GetContactID(contact);
				PoomApi.ReleaseContact(contact);
				list.Add(id, id);
			}

			foreach(int id in m_list_old)
			{
				list.Remove( id);
			}
			return list;
		}

		bool _DeleteNew()
		{
			Hashtable list = _GetAllNewID();
			foreach ( DictionaryEntry de in list)
			{
				int id = (int) de.Key;
				IntPtr contact = PoomApi.GetContact_ByID( id);
				PoomApi.DeleteContact(contact);
				PoomApi.ReleaseContact(contact);
			}
			return true;
		}
	
		public override bool BeginRestore()
		{
			int nCount = PoomApi.GetContactsCount();
			m_list_old = new ArrayList( nCount);
			for(int i = 1; i<= nCount; i++)
			{
				IntPtr contact = PoomApi.GetContact(i);
				Debug.Assert(contact!= IntPtr.Zero);
				int id = PoomApi.GetContactID(contact);
				PoomApi.ReleaseContact(contact);
				m_list_old.Add(id);
			}
			return true;
		}

		/// <summary>
		/// bCommit true keeps the restored contacts and drops the old ones; false drops the
		/// restored ones and keeps the old. Both paths return true.
		/// </summary>
		public override bool EndRestore( bool bCommit)
		{
			if(bCommit)
				_DeleteOld();
			else
				_DeleteNew();
			return true;
		}


	}
}
