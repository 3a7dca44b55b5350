/*
 * Wraps one list as a protobuf message so Save can store its board as a list of these wrappers.
 */
using UnityEngine;
using System.Collections.Generic;

using ProtoBuf;

[ProtoContract]
public class ProtobufList<T> {
	[ProtoMember(1)]
	public List<T> list;

	public ProtobufList() {

	}
	
	public ProtobufList(List<T> list) {
		this.list = list;
	}

	/// <summary>
	/// Returns a new shallow copy of the list, or null when no list was set.
	/// </summary>
	public List<T> backToList() {
		if(this.list == null) {
			return null;
		}

		List<T> backToList = new List<T>(this.list.Count);
		foreach(T obj in this.list) {
			backToList.Add(obj);
		}
		return backToList;
	}
}
