/*
 * Turns a type-and-ID pair into the view model for that identity, loading the record from the
 * repository for its type. Employee, client and client-person identities are supported; any other
 * type throws NotSupportedException.
 */
using System;
using VPhone.Framework;
using VPhone.Logic;
using VPhone.Models;
using VPhone.ViewModels.Object.Client;
using VPhone.ViewModels.Object.ClientPerson;
using VPhone.ViewModels.Object.Employee;

namespace VPhone.Views
{

    public static class IdentityViewManager
    {
        public static object CreateView(TypeAndID tid)
        {
            AllarenGuard.ArgumentNotNull(tid, nameof(tid));

            switch (tid.Type)
            {
                case IdentityType.Employee:
                    // The record from GetByKey is passed straight to the view model constructor.
                    return new EmployeeViewModel(Data.EmployeeRepository.GetByKey(tid.ID));
                case IdentityType.Client:
                    return new ClientViewModel(Data.ClientRepository.GetByKey(tid.ID));
                case IdentityType.ClientPerson:
                    return new ClientPersonViewModel(Data.ClientPersonRepository.GetByKey(tid.ID));
                default:
                    throw new NotSupportedException();
            }
        }
    }

}
