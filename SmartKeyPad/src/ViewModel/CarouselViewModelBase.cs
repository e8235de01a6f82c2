/*
 * Abstract base for carousel view models: each subclass reports its carousel view type and polling
 * type, and implements its own disposal.
 */
using System;
using SmartKeyPad.Model;
using SmartKeyPad.Service;
namespace SmartKeyPad.ViewModel
{
    public abstract class CarouselViewModelBase:SmartKeyPadBaseModel, IDisposable
    {
        public abstract CarouselViewType CarouselViewType { get; }
        public abstract PollingType PollingType { get; }
        public abstract void Dispose();
    }
}
