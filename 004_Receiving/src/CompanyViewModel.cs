/*
 * Keeps a list of companies and tracks which one is selected by index. Each change of index
 * updates SelectedCompany, stores both the company and the index in MainSettings, and saves them
 * immediately.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace Receiving
{ 
    public class CompanyViewModel : BaseViewModel
    {
        private ObservableCollection<Company> _companyList = new ObservableCollection<Company>();
        public ObservableCollection<Company> CompanyList
        {
            get
            {
                return _companyList;
            }

            set
            {
                // The list is replaced only when the current list is not null and the new value
                // differs. No change notification is raised.
                if (_companyList != null && _companyList != value)
                {
                    _companyList = value;
                }
            }
        }

        public Company SelectedCompany;

        private int companySelectedIndex;
        public int CompanySelectedIndex
        {
            get
            {
                return companySelectedIndex;
            }
            set
            {
                if (companySelectedIndex != value)
                {
                    companySelectedIndex = value;

                    // An out-of-range index falls back to the first company while keeping the raw
                    // index. For example, setting -1 on a three-item list selects item 0 but
                    // stores -1. An empty list leaves SelectedCompany unchanged.
                    if (companySelectedIndex >= 0 && companySelectedIndex < CompanyList.Count)
                    {
                        SelectedCompany = CompanyList[companySelectedIndex];
                    }
                    else if (CompanyList.Count > 0)
                    {
                        SelectedCompany = CompanyList[0];
                    }


                    MainSettings.selectedCompany = SelectedCompany;
                    MainSettings.selectedCompanyIndex = companySelectedIndex;

                    string errorMessage;
                    MainSettings.Save(out errorMessage);

                    OnPropertyChanged("CompanySelectedIndex");
                }
            }
        }

        /// <summary>
        /// The method is empty here, so bound views learn of index changes only if a subclass
        /// overrides it.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
        }
    }
}
