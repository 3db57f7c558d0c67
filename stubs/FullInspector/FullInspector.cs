// Stand-in for Full Inspector's behaviours, serializer and attributes: not Full Inspector's code.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;
namespace FullInspector {
	public interface ISerializedObject { }
	public abstract class BaseSerializer {
		public abstract string Serialize(Type storageType, object value);
		public abstract object Deserialize(Type storageType, string content);
	}
	/// <summary>
	/// Writes and reads JSON with Json.NET here, unlike Full Inspector, which serializes with Full
	/// Serializer, so the saved text need not match Full Inspector's format.
	/// </summary>
	public class FullSerializerSerializer : BaseSerializer {
		class Members : DefaultContractResolver {
			protected override List<MemberInfo> GetSerializableMembers(Type t) {
				var l = new List<MemberInfo>();
				for (; t != null && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (f.Name[0] == '<') { PropertyInfo p = t.GetProperty(f.Name.Substring(1, f.Name.IndexOf('>') - 1)); if (p != null && p.GetGetMethod() != null) l.Add(p); }
						else if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false)) l.Add(f);
				return l;
			}
			protected override JsonProperty CreateProperty(MemberInfo m, MemberSerialization s) { JsonProperty p = base.CreateProperty(m, s); p.Readable = p.Writable = true; return p; }
		}
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new Members(), TypeNameHandling = TypeNameHandling.Auto, ReferenceLoopHandling = ReferenceLoopHandling.Ignore };
		public override string Serialize(Type storageType, object value) { return JsonConvert.SerializeObject(value, storageType, settings); }
		public override object Deserialize(Type storageType, string content) { return JsonConvert.DeserializeObject(content, storageType, settings); }
	}
	/// <summary>
	/// Awake is empty here, whereas Full Inspector's BaseBehavior restores its serialized state in
	/// Awake.
	/// </summary>
	public abstract class BaseBehavior<TSerializer> : MonoBehaviour, ISerializedObject where TSerializer : BaseSerializer { protected virtual void Awake() { } }
	public abstract class BaseBehavior : BaseBehavior<FullSerializerSerializer> { }
	public static class SerializationHelpers {
		public static string SerializeToContent<T, TSerializer>(T value) where TSerializer : BaseSerializer, new() { return new TSerializer().Serialize(typeof(T), value); }
		public static T DeserializeFromContent<T, TSerializer>(string content) where TSerializer : BaseSerializer, new() { return (T)new TSerializer().Deserialize(typeof(T), content); }
	}
	/// <summary>
	/// These attributes ignore their arguments here, unlike Full Inspector, which keeps them for
	/// drawing its inspector.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)] public sealed class InspectorShowIfAttribute : Attribute { public InspectorShowIfAttribute(string conditionalMemberName) { } }
	[AttributeUsage(AttributeTargets.Method)] public sealed class InspectorButtonAttribute : Attribute { public InspectorButtonAttribute(string displayName) { } }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)] public sealed class InspectorCommentAttribute : Attribute { public InspectorCommentAttribute(string comment) { } }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class InspectorHidePrimaryAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)] public sealed class InspectorOrderAttribute : Attribute { public InspectorOrderAttribute(double order) { } }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class ShowInInspectorAttribute : Attribute { }
}
