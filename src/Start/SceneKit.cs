using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// 씬 파일 대신 코드로 게임 오브젝트를 만들고 직렬화 필드를 채우는 도우미
/// </summary>
public static class SceneKit
{
    /// <summary>
    /// 이름과 부모를 가진 게임 오브젝트 생성
    /// </summary>
    public static GameObject Obj(string name, Transform parent, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// 오브젝트를 만들고 컴포넌트 하나를 붙여 돌려줌
    /// </summary>
    public static T Obj<T>(string name, Transform parent, bool active = true) where T : Component
    {
        return Obj(name, parent, active).AddComponent<T>();
    }

    /// <summary>
    /// 인스펙터처럼 public/private 필드(또는 프로퍼티)에 값을 넣음 (상속된 필드 포함)
    /// </summary>
    public static T Set<T>(T target, string member, object value)
    {
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            FieldInfo field = type.GetField(member, flags);
            if (field != null)
            {
                field.SetValue(target, value);
                return target;
            }
            PropertyInfo property = type.GetProperty(member, flags);
            if (property != null && property.CanWrite)
            {
                property.SetValue(target, value);
                return target;
            }
        }
        throw new MissingMemberException(target.GetType().Name, member);
    }
}
