using System;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;
using LorroRa.SceneManagement;
using LorroRa.Utilities;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace LorroRa.Scripts.Utilities
{
  /// <summary>
  /// Marks a component as an APS tool: APS registers it by its concrete type.
  /// </summary>
  public interface IAPSTool
  {
  }

  public interface ICallOnceFirst
  {
    void CallOnceFirst();
  }

  public interface IResettable
  {
    void Reset();
  }

  /// <summary>
  /// Unity serializes enums by their integer value, so add new members at the end to keep saved
  /// references pointing at the same entry.
  /// </summary>
  public enum XRReferenceType
  {
    Headset,
    LeftController,
    RightController,
    EyeGaze,
    RigRoot,
    RecenterTarget,
  }

}

