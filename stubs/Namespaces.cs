// Placeholder
namespace UnityEngine { class _N {} }
namespace UnityEngine.UI { class _N {} }
namespace UnityEngine.Events { class _N {} }
namespace UnityEngine.EventSystems { class _N {} }
namespace UnityEngine.Networking { class _N {} }
namespace UnityEngine.Audio { class _N {} }
namespace TMPro { class _N {} }
namespace DG.Tweening { class _N {} }
namespace GoKit { class _N {} }
namespace GooglePlayGames { class _N {} }
namespace GooglePlayGames.BasicApi { class _N {} }
namespace Facebook.Unity { class _N {} }
