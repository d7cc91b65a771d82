/*
 * Состояния шаблона и дампа, результаты обмена с устройством, источник дампа; интерфейсы привязок
 * и отмечаемых контролов; флаг занятости программатора.
 */
using System.Windows.Forms;

namespace Zenvofen.SelvaTec
{
    public enum TemplateState { New, Error, XmlLoaded, TemplateLoaded, NoTemplateLoaded }

    public enum DumpState { None, Idle, Processing, Ready, Loaded, Error }

    public enum ProgResult
    {
        None, OK, Success, Cancel, Error, ReadError, WriteError, SumError, PortBusy, DeviceAbsent,
        DeviceMismatch, ServiceCode, Armed, Slave, GprsError, ServerError, ServerPass
    }

    public enum DumpSource { File, Device, GprsServer }

    // действие привязки над целевым полем
    interface BindAction
    {
        bool Loggable { get; }
        bool CheckOutValue(BaseField outField, object outValue);
        bool EvalOutValue(BaseField outField, string outValueStr, ref object outValue);
        void Act(BaseField f, object value);
    }

    // контрол, который умеет отмечать ошибку
    interface IMarkableControl
    {
        bool Mark { get; set; }
    }

    // программирование через последовательный порт идет
    static class Prog
    {
        public static bool Busy = false;
    }
}

namespace Zenvofen.SelvaTec.Devices
{
}
