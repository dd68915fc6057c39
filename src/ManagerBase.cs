/*
 * Base for manager components: a suspended flag plus three empty virtual init hooks that
 * subclasses override.
 */
using UnityEngine;

public class ManagerBase : MonoBehaviour
{
	public bool suspended;

	public virtual void OnPreInit()
	{
	}

	public virtual void OnInit()
	{
	}

	public virtual void OnPostInit()
	{
	}
}
