/*
 * Serializable holder of a string, "invalid" by default, which GetObject passes to
 * SubclassUtility<T>.GetObjectInstance to get a T.
 */
using UnityEngine;

[System.Serializable]
public class SubclassProperty<T> where T : class
{
    public string m_value = "invalid";
    
    public string Value
    {
    	get { return m_value; }
    	set { m_value = value; }
    }
    
    public T GetObject()
    {
    	return SubclassUtility<T>.GetObjectInstance( m_value );
    }
}
