/*
 * Keeps one Mitsubishi MC-protocol client together with a set of repositories for equipment,
 * exception, exception history, shift, product spec and QC entities, all injected through the
 * constructor. ConnectPLC points the shared client at an address and port, closes whatever
 * connection it had, then opens a new one and reports success as a bool. DisConnectPLC closes that
 * same client. ContentOf unwraps a read result and turns a failed read into an exception, so a
 * failed read cannot hand back a value.
 */
using HslCommunication;
using HslCommunication.Profinet.Melsec;
using Microsoft.Extensions.Logging;
using dralavel.Model.Entity;
using dralavel.Repository;

namespace dralavel.Services.ReadPLC
{
    public partial class ReadPLCDataService:IReadPLCDataService
    {
        private readonly ILogger<ReadPLCDataService> _logger;
        private readonly IBaseRepository<EqmtExcept> _eqmtExceptRep;
        private readonly IBaseRepository<EqmtExceptHis> _eqmtExceptHisRep;
        private readonly IBaseRepository<Eqmt13> _eqmt13Rep;
        private readonly IBaseRepository<Eqmt15> _eqmt15Rep;
        private readonly IBaseRepository<Eqmt7> _eqmt7Rep;
        private readonly IBaseRepository<Eqmt2> _eqmt2Rep;
        private readonly IBaseRepository<Eqmt20> _eqmt20Rep;
        private readonly IBaseRepository<Eqmt16> _eqmt16Rep;
        private readonly IBaseRepository<Eqmt17> _eqmt17Rep;
        private readonly IBaseRepository<Eqmt18> _eqmt18Rep;
        private readonly IBaseRepository<Eqmt19> _eqmt19Rep;
        private readonly IBaseRepository<EqmtPubData> _eqmtPubRep;
        private readonly IBaseRepository<EqmtBase> _eqmtBaseRep;
        private readonly IBaseRepository<EqmtProductSpec> _eqmtProductSpecRep;
        private readonly IBaseRepository<EqmtCollectAddData> _eqmtAddDataRep;
        private readonly IBaseRepository<EqmtCollectDailyShift> _eqmtCollectDailyShiftRep;
        private readonly IBaseRepository<EqmtExceptMaster> _eqmtExceptMasterRep;
        private readonly IBaseRepository<EqmtCollectQCResult> _eqmtCollectQCResultRep;
        /// <summary>
        /// Single client reused for every connection; ConnectPLC overwrites its address and port on
        /// each call, so an instance talks to only one PLC at a time.
        /// </summary>
        private readonly MelsecMcNet _melsecMcNet = null;

        public ReadPLCDataService(ILogger<ReadPLCDataService> logger, IBaseRepository<EqmtExcept> eqmtExceptRep, IBaseRepository<EqmtExceptHis> eqmtExceptHisRep, IBaseRepository<Eqmt13> eqmt13Rep, IBaseRepository<Eqmt15> eqmt15Rep, IBaseRepository<Eqmt7> eqmt7Rep, IBaseRepository<Eqmt2> eqmt2Rep, IBaseRepository<Eqmt20> eqmt20Rep, IBaseRepository<Eqmt16> eqmt16Rep, IBaseRepository<Eqmt17> eqmt17Rep, IBaseRepository<Eqmt18> eqmt18Rep, IBaseRepository<Eqmt19> eqmt19Rep, IBaseRepository<EqmtPubData> eqmtPubRep, IBaseRepository<EqmtBase> eqmtBaseRep, IBaseRepository<EqmtProductSpec> eqmtProductSpecRep, IBaseRepository<EqmtCollectAddData> eqmtAddDataRep, IBaseRepository<EqmtCollectDailyShift> eqmtCollectDailyShiftRep, IBaseRepository<EqmtExceptMaster> eqmtExceptMasterRep, IBaseRepository<EqmtCollectQCResult> eqmtCollectQCResultRep)
        {
            _logger = logger;
            // Created with no address; ConnectPLC supplies the address and port before any
            // connect.
            _melsecMcNet = new MelsecMcNet();
            _eqmtExceptRep = eqmtExceptRep;
            _eqmtExceptHisRep = eqmtExceptHisRep;
            _eqmt13Rep = eqmt13Rep;
            _eqmt15Rep = eqmt15Rep;
            _eqmt7Rep = eqmt7Rep;
            _eqmt2Rep = eqmt2Rep;
            _eqmt20Rep = eqmt20Rep;
            _eqmt16Rep = eqmt16Rep;
            _eqmt17Rep = eqmt17Rep;
            _eqmt18Rep = eqmt18Rep;
            _eqmt19Rep = eqmt19Rep;
            _eqmtPubRep = eqmtPubRep;
            _eqmtBaseRep = eqmtBaseRep;
            _eqmtProductSpecRep = eqmtProductSpecRep;
            _eqmtAddDataRep = eqmtAddDataRep;
            _eqmtCollectDailyShiftRep = eqmtCollectDailyShiftRep;
            _eqmtExceptMasterRep = eqmtExceptMasterRep;
            _eqmtCollectQCResultRep = eqmtCollectQCResultRep;
        }

        /// <summary>
        /// Returns true only when ConnectServer reports success. A connect that fails without
        /// throwing returns false and still writes the info log. A connect that throws writes the
        /// error log and returns false.
        /// </summary>
        private bool ConnectPLC(string ip, int port)
        {
            _melsecMcNet.IpAddress = ip;
            _melsecMcNet.Port = port;
            // Closes before reconnecting, so a link left open to the previous address is not kept
            // after the address and port change.
            DisConnectPLC();
            // The catch discards the exception, so only the address and port are logged on
            // failure.
            try
            {
                var result = _melsecMcNet.ConnectServer();
                _logger.LogInformation($"打开连接 ip:{ip} port:{port}");
                return result.IsSuccess;
            }
            catch (Exception)
            {
                _logger.LogError($"打开连接失败 ip:{ip} port:{port}");
                return false;
            }
        }
        private void DisConnectPLC()
        {
            _melsecMcNet.ConnectClose();
        }

        /// <summary>
        /// The value that a read gave; a failed read throws, so that no reading with its default value is stored.
        /// </summary>
        private static T ContentOf<T>(OperateResult<T> result)
        {
            // The exception carries the result's Message, so the protocol's error text survives
            // the failed read.
            return result.IsSuccess ? result.Content : throw new InvalidOperationException(result.Message);
        }
    }
}
