using UnityEngine;
using UnityEngine.Events;

/// <summary>Абстрактный индикатор загрузки</summary>
[System.Serializable] public abstract class SWLoadIndicator : MonoBehaviour {
    /// <summary>Открыт ли прогресс?</summary>
    public virtual bool Showed { get; set;}
    /// <summary>Сброс состояния</summary>
    public virtual void ResetValue() { }
    /// <summary>Отображение прогресса</summary>
    public virtual void Show(UnityAction callback) {}
    /// <summary>Скрытие прогресса</summary>
    public virtual void Hide(UnityAction callback) {}
    /// <summary>Отобразить текстовое сообщение</summary>
    public virtual void ShowMessage(string msg) { }
    /// <summary>Добавление прогресса</summary>
    public virtual void AddValue(float val) { }
    /// <summary>Установить значение прогресса (Замена)</summary>
    public virtual void SetValue(float val) { }
   
}
