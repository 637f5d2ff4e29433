/*
 * Holds account settings, implementing IKomAccount and deriving from BindableBase. Each of the
 * thirteen properties keeps its value in its own private field and writes it only through
 * SetProperty(ref field, value). A new property needs both a field and the same setter pattern to
 * behave like the others.
 */
using Prilaria.Connect.Interfaces;
using Prilaria.Common;

namespace Prilaria.Connect.Common.Models
{
    public class KomAccount : BindableBase, IKomAccount
    {
        /// <summary>
        /// These fields are written only through the matching property setters in this class.
        /// </summary>
        private string _Id;
        private string _Mail;
        private string _Login;
        private string _Password;
        private string _Pin;
        /// <summary>
        /// Until it is set, this holds the KomAccountType value whose number is zero.
        /// </summary>
        private KomAccountType _AccountTyp;
        private string _AccountName;
        private string _Lanr;
        /// <summary>
        /// Defaults to false until set, just as CmId below defaults to 0.
        /// </summary>
        private bool _Hba;
        private string _Status;
        private string _Info;
        private string _Iccsn;
        private int _CmId;

        public string Id
        {
            get { return _Id; }
            set { SetProperty(ref _Id, value); }
        }

        public string Mail
        {
            get { return _Mail; }
            set { SetProperty(ref _Mail, value); }
        }

        public string Login
        {
            get { return _Login; }
            set { SetProperty(ref _Login, value); }
        }

        public string Password
        {
            get { return _Password; }
            set { SetProperty(ref _Password, value); }
        }

        public string Pin
        {
            get { return _Pin; }
            set { SetProperty(ref _Pin, value); }
        }

        public KomAccountType AccountTyp
        {
            get { return _AccountTyp; }
            set { SetProperty(ref _AccountTyp, value); }
        }

        public string AccountName
        {
            get { return _AccountName; }
            set { SetProperty(ref _AccountName, value); }
        }

        public string Lanr
        {
            get { return _Lanr; }
            set { SetProperty(ref _Lanr, value); }
        }

        public bool Hba
        {
            get { return _Hba; }
            set { SetProperty(ref _Hba, value); }
        }

        public string Status
        {
            get { return _Status; }
            set { SetProperty(ref _Status, value); }
        }

        public string Info
        {
            get { return _Info; }
            set { SetProperty(ref _Info, value); }
        }

        public string Iccsn
        {
            get { return _Iccsn; }
            set { SetProperty(ref _Iccsn, value); }
        }

        public int CmId
        {
            get { return _CmId; }
            set { SetProperty(ref _CmId, value); }
        }
    }
}
