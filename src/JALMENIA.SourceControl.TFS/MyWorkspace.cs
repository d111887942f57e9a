/*
 * Wraps a Team Foundation client workspace that is held only as an object, and reaches its
 * properties and methods through reflection against the Workspace type that TfsAssemblyKeeper
 * resolves from the loaded client assemblies. Each member looks up its PropertyInfo or MethodInfo
 * on first use and keeps it in a field, so later calls skip the lookup. Wrapper arguments are
 * unwrapped to their Self objects and copied into arrays of the exact client element type. Results
 * are wrapped again in the matching My* classes. Operations that can report problems clear
 * HandledMessage on the shared MyVersionControlServer before invoking, then return any non-empty
 * message it holds afterwards, or null.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace JALMENIA.SourceControl.TFS
{
	internal class MyWorkspace
	{
		#region Fields
		/// <summary>
		/// Resolves client types by WrapperType and is passed on to every wrapper this class
		/// creates, such as MyWorkingFolder, MyGetStatus and MyPendingChange.
		/// </summary>
		private TfsAssemblyKeeper _dllKeeper;
		/// <summary>
		/// Shared with other wrappers; this class reads only its HandledMessage and SeverityType,
		/// after each reporting call.
		/// </summary>
		private readonly MyVersionControlServer VCS;
		/// <summary>
		/// The client Workspace type that every reflection lookup here runs against; it is fixed at
		/// construction.
		/// </summary>
		readonly Type SelfType;
		/// <summary>
		/// The underlying client workspace that every reflected call targets.
		/// </summary>
		public readonly object Self;

		/// <summary>
		/// Lazy reflection caches that stay null until the member using them first runs, so each is
		/// looked up at most once per wrapper instance.
		/// </summary>
		PropertyInfo propertyIsDeleted;
		PropertyInfo propertyName;
		PropertyInfo propertyComment;
		PropertyInfo propertyFolders;

		/// <summary>
		/// Method caches matched on exact parameter types; the three CheckIn fields hold different
		/// overloads and cannot stand in for one another.
		/// </summary>
		MethodInfo methodGet;
		MethodInfo methodDeleteMapping;
		MethodInfo methodDelete;
		MethodInfo methodUndo;
		MethodInfo methodGetPendingChanges;
		MethodInfo methodCheckIn;
		MethodInfo methodCheckInWithWorkItems;
		MethodInfo methodCheckInWithParameters;
        
        

		MethodInfo methodPendEdit;
		MethodInfo methodPendAdd;
		MethodInfo methodPendDelete;
		MethodInfo methodMap;


		#endregion

		/// <summary>
		/// SelfType comes from the keeper rather than from self.GetType(), so lookups use the
		/// declared Workspace type even if self is of a derived type.
		/// </summary>
		public MyWorkspace(TfsAssemblyKeeper dllKeeper, object self, MyVersionControlServer vcs)
		{
			_dllKeeper = dllKeeper;
			SelfType = dllKeeper.GetTfsType(WrapperType.Workspace);
			VCS = vcs;
			Self = self;
		}

		public bool IsDeleted
		{
			get
			{
				if (propertyIsDeleted == null)
					propertyIsDeleted = SelfType.GetProperty("IsDeleted");
				return (bool)propertyIsDeleted.GetValue(Self, null);
			}
		}
			
		public string Name
		{
			get
			{
				if (propertyName == null)
					propertyName = SelfType.GetProperty("Name");
				return (string)propertyName.GetValue(Self, null);
			}
		}

		public string Comment
		{
			get
			{
				if (propertyComment == null)
					propertyComment = SelfType.GetProperty("Comment");
				return (string)propertyComment.GetValue(Self, null);
			}
		}

		public List<MyWorkingFolder> Folders
		{
			get
			{
				if (propertyFolders == null)
					propertyFolders = SelfType.GetProperty("Folders");
				// A new list of new wrappers is built on each read, so changes to the returned
				// list do not reach the workspace.
				var enumerable = (System.Collections.IEnumerable)propertyFolders.GetValue(Self, null);
				List<MyWorkingFolder> list = new List<MyWorkingFolder>();
				foreach (var f in enumerable)
					list.Add(new MyWorkingFolder(_dllKeeper, f));
				return list;
			}
		}

		public MyGetStatus Get(MyGetRequest[] requests, int getOptions)
		{
			// The array must have the client GetRequest element type, because its runtime type is
			// what the Get lookup matches and what Invoke passes; an object[] would not fit the
			// signature.
			var requestsArray = Array.CreateInstance(_dllKeeper.GetTfsType(WrapperType.GetRequest), requests.Length);
			for (int i = 0; i < requests.Length; i++)
			{
				requestsArray.SetValue(requests[i].Self, i);
			}

			if (methodGet == null)
				methodGet = SelfType.GetMethod("Get", new Type[] { requestsArray.GetType(), _dllKeeper.GetTfsType(WrapperType.GetOptions) });
			var status = methodGet.Invoke(Self, new object[] { requestsArray, getOptions });
			return new MyGetStatus(_dllKeeper, status);
		}

		public void DeleteMapping(MyWorkingFolder mapping)
		{
			if (methodDeleteMapping == null)
				methodDeleteMapping = SelfType.GetMethod("DeleteMapping", new Type[] { _dllKeeper.GetTfsType(WrapperType.WorkingFolder) });
			// Exceptions thrown inside any reflected call reach the caller wrapped in
			// TargetInvocationException.
			methodDeleteMapping.Invoke(Self, new[] { mapping.Self });
		}

		public void Delete()
		{
			if (methodDelete == null)
				methodDelete = SelfType.GetMethod("Delete", Type.EmptyTypes);
			methodDelete.Invoke(Self, new object[] { });
		}

		public string Undo(MyPendingChange[] pendingChanges)
		{
			var changes = Array.CreateInstance(_dllKeeper.GetTfsType(WrapperType.PendingChange), pendingChanges.Length);
			for (int i = 0; i < pendingChanges.Length; i++)
				changes.SetValue(pendingChanges[i].Self, i);

			if (methodUndo == null)
				methodUndo = SelfType.GetMethod("Undo", new Type[] { changes.GetType() });

			// Clearing first keeps a message left by an earlier operation from being returned;
			// afterwards a non-empty value is returned, and an empty or null one yields null.
			VCS.HandledMessage = null;
			methodUndo.Invoke(Self, new object[] { changes });
			if (!string.IsNullOrEmpty(VCS.HandledMessage))
			{
				return VCS.HandledMessage;
			}
			return null;
		}

		public MyPendingChange[] GetPendingChanges(string[] sourceFiles)
		{
			if (methodGetPendingChanges == null)
				methodGetPendingChanges = SelfType.GetMethod("GetPendingChanges", new Type[] { typeof(string[]) });
			// The cast needs the returned array's elements to be of a reference type; each element
			// is wrapped in order, so result[i] wraps changes[i], and an empty result gives an
			// empty array.
			var changes = (object[])methodGetPendingChanges.Invoke(Self, new object[] { sourceFiles });
			MyPendingChange[] result = new MyPendingChange[changes.Length];
			for (int i = 0; i < changes.Length; i++)
				result[i] = new MyPendingChange(_dllKeeper, changes[i]);
			return result;
		}

		public string CheckIn(MyPendingChange[] changes, string comment)
		{
			var changesArray = Array.CreateInstance(_dllKeeper.GetTfsType(WrapperType.PendingChange), changes.Length);
			for (int i = 0; i < changes.Length; i++)
				changesArray.SetValue(changes[i].Self, i);

			if (methodCheckIn == null)
				methodCheckIn = SelfType.GetMethod("CheckIn", new Type[] { changesArray.GetType(), typeof(string) });

			VCS.HandledMessage = null;
			methodCheckIn.Invoke(Self, new object[] { changesArray, comment });
			if (!string.IsNullOrEmpty(VCS.HandledMessage))
			{
				return VCS.HandledMessage;
			}
			return null;
		}

		/// <summary>
		/// Checks in pending changes for a workspace.
		/// </summary>
		/// <param name="changes">The pending changes to check in.</param>
		/// <param name="comment">Comment for this changeset.</param>
		/// <param name="workItemChanges">An array of IWorkItemCheckinInfo objects. This array can be empty.</param>
		/// <returns>The handled message reported during the checkin, or null if there was none.</returns>
		public string CheckIn(MyPendingChange[] changes, string comment, MyWorkItemCheckinInfo[] workItemChanges)
		{

			// changes
			var changesArray = Array.CreateInstance(_dllKeeper.GetTfsType(WrapperType.PendingChange), changes.Length);
			for (int i = 0; i < changes.Length; i++)
				changesArray.SetValue(changes[i].Self, i);
			
			// workitems
			var workItemChangesArray = Array.CreateInstance(_dllKeeper.GetTfsType(WrapperType.WorkItemCheckinInfo), workItemChanges.Length);
			for (int i = 0; i < workItemChanges.Length; i++)
				workItemChangesArray.SetValue(workItemChanges[i].Self, i);

			if (methodCheckInWithWorkItems == null)
				methodCheckInWithWorkItems = SelfType.GetMethod("CheckIn", new Type[] { changesArray.GetType(), typeof(string), _dllKeeper.GetTfsType(WrapperType.CheckinNote), workItemChangesArray.GetType(), _dllKeeper.GetTfsType(WrapperType.PolicyOverrideInfo) });

			VCS.HandledMessage = null;
			methodCheckInWithWorkItems.Invoke(Self, new object[] { changesArray, comment, null, workItemChangesArray, null });
			if (!string.IsNullOrEmpty(VCS.HandledMessage))
			{
				return VCS.HandledMessage;
			}
			return null;
		}

		public string CheckIn(MyWorkspaceCheckInParameters parameters)
		{
			
			// Overwrites the setting on the caller's object before checking in, so NoAutoResolve
			// is true whatever the caller chose.
			parameters.NoAutoResolve = true;

			if (methodCheckInWithParameters == null)
				methodCheckInWithParameters = SelfType.GetMethod("CheckIn", new Type[] { _dllKeeper.GetTfsType(WrapperType.WorkspaceCheckInParameters)});

			VCS.HandledMessage = null;
			methodCheckInWithParameters.Invoke(Self, new object[] { parameters.Self });
			if (!string.IsNullOrEmpty(VCS.HandledMessage))
			{
				return VCS.HandledMessage;
			}
			return null;
		}


		public string PendEdit(string[] localFiles)
		{
			if (methodPendEdit == null)
				methodPendEdit = SelfType.GetMethod("PendEdit", new Type[] { typeof(string[]) }); 
			VCS.HandledMessage = null;
			methodPendEdit.Invoke(Self, new object[] { localFiles});
			// Unlike PendAdd and PendDelete, a message here is returned only when its severity is
			// Error; any other message is dropped and null is returned.
			if (!string.IsNullOrEmpty(VCS.HandledMessage) && VCS.SeverityType == MySeverityType.Error)
			{
				return VCS.HandledMessage;
			}
			return null;
		}

		public string PendAdd(string localFile)
		{
			if (methodPendAdd == null)
				methodPendAdd = SelfType.GetMethod("PendAdd", new Type[] { typeof(string) });
			VCS.HandledMessage = null;
			methodPendAdd.Invoke(Self, new object[] { localFile});
			if (!string.IsNullOrEmpty(VCS.HandledMessage))
			{
				return VCS.HandledMessage;
			}
			return null;
		}

		public string PendDelete(string sourceFile)
		{
			if (methodPendDelete == null)
				methodPendDelete = SelfType.GetMethod("PendDelete", new Type[] { typeof(string) });
			VCS.HandledMessage = null;
			methodPendDelete.Invoke(Self, new object[] { sourceFile });
			if (!string.IsNullOrEmpty(VCS.HandledMessage))
			{
				return VCS.HandledMessage;
			}
			return null;
		}

		public void Map(string sourcePath, string localPath)
		{
			if (methodMap == null)
				methodMap = SelfType.GetMethod("Map", new Type[] { typeof(string), typeof(string) });
			methodMap.Invoke(Self, new object[] { sourcePath, localPath });
		}
	}
}
