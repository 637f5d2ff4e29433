/*
 * Wraps a value that can be switched off. While inactive it exposes the empty value and keeps the
 * last real value in a cache, which is restored on reactivation. Editing the value while inactive
 * caches it and raises ActivationRequested. A temporary flag marks internal changes, so
 * ValueChanged fires for every change but ValueChangedActively only for outside ones.
 * CheckValidity derives HasRelevantValidationError and IsMissing from the activity, required and
 * UI-state flags.
 */
using System;
using x.common.Net.Tools;
using x.common.WPF.ViewModel;

namespace x.common.WPF.Tools
{
	public class DeactivatableValue<T> : ViewModelBase
	{
		/// <summary>
		/// Holds the real value while inactive; ClearCachedValueIfNotActive resets it to the empty
		/// value.
		/// </summary>
		private T _cachedValue;
		private readonly T _emptyValue;
		private T _value;
		private bool _isActive;
		private bool _isRequiredIfActive;
		private bool _isMissing;
		private bool _hasValidationErrorInUi;
		private bool? _isFieldEmptyInUi;
		private bool _hasRelevantValidationError;
		/// <summary>
		/// Raised during internal updates through a using block on Set() and read by casting to
		/// bool; the setters use it to avoid re-entering themselves.
		/// </summary>
		private readonly TemporaryFlag _isChangingAutomatically = new TemporaryFlag("_isChangingAutomatically");

		public event Action? ActivationRequested;
		public event Action<T>? ValueChanged;
		public event Action<T>? ValueChangedActively;
		public event Action? IsMissingChanged;
		public event Action? HasRelevantValidationErrorChanged;

		/// <summary>
		/// An inactive start shows the empty value but caches initialValue for later activation.
		/// </summary>
		public DeactivatableValue(T emptyValue, T initialValue, bool isInitiallyActive)
		{
			_emptyValue = emptyValue;
			_cachedValue = initialValue;
			_isActive = isInitiallyActive;
			_value = isInitiallyActive ? initialValue : emptyValue;
		}

		public T Value
		{
			get => _value;
			set
			{
				if(!SetProperty("Value", ref _value, value))
				{
					return;
				}

				ValueChanged?.Invoke(value);
				// Internal changes stop here, so they neither raise ValueChangedActively nor
				// recurse into activation.
				if((bool) _isChangingAutomatically)
				{
					return;
				}

				ValueChangedActively?.Invoke(value);
				// While ActivationRequested runs the flag is raised, so an IsActive = true from a
				// handler stores the flag without overwriting this value from the cache.
				if(!_isActive)
				{
					_cachedValue = value;
					using(_isChangingAutomatically.Set())
					{
						ActivationRequested?.Invoke();
					}
				}
				CheckValidity();
			}
		}

		/// <summary>
		/// Ensures that the next activation shows the empty value instead of the old one.
		/// </summary>
		public void ClearCachedValueIfNotActive()
		{
			if(!_isActive)
			{
				_cachedValue = _emptyValue;
			}
		}

		public bool IsActive
		{
			get => _isActive;
			set
			{
				// The new value is stored even during an internal change; only the value swap
				// below is skipped.
				if(!SetProperty("IsActive", ref _isActive, value) || (bool) _isChangingAutomatically)
				{
					return;
				}

				using(_isChangingAutomatically.Set())
				{
					if(_isActive)
					{
						Value = _cachedValue;
					}
					else
					{
						_cachedValue = _value;
						Value = _emptyValue;
					}
				}
				CheckValidity();
			}
		}

		public bool IsRequiredIfActive
		{
			get => _isRequiredIfActive;
			set
			{
				if(SetProperty("IsRequiredIfActive", ref _isRequiredIfActive, value))
				{
					CheckValidity();
				}
			}
		}

		public bool IsMissing
		{
			get => _isMissing;
			private set
			{
				if(SetProperty("IsMissing", ref _isMissing, value))
				{
					IsMissingChanged?.Invoke();
				}
			}
		}

		public bool HasValidationErrorInUi
		{
			get => _hasValidationErrorInUi;
			set
			{
				if(SetProperty("HasValidationErrorInUi", ref _hasValidationErrorInUi, value))
				{
					CheckValidity();
				}
			}
		}

		public bool? IsFieldEmptyInUi
		{
			get => _isFieldEmptyInUi;
			set
			{
				if(SetProperty("IsFieldEmptyInUi", ref _isFieldEmptyInUi, value))
				{
					CheckValidity();
				}
			}
		}

		public bool HasRelevantValidationError
		{
			get => _hasRelevantValidationError;
			private set
			{
				if(SetProperty("HasRelevantValidationError", ref _hasRelevantValidationError, value))
				{
					HasRelevantValidationErrorChanged?.Invoke();
				}
			}
		}

		/// <summary>
		/// The order matters: IsMissing reads the error state just computed. A value counts as
		/// missing only when active, required and free of UI errors, and empty by the UI's report
		/// or, when there is none, by comparison with the empty value.
		/// </summary>
		private void CheckValidity()
		{
			HasRelevantValidationError = _isActive && _hasValidationErrorInUi;
			IsMissing = !_hasRelevantValidationError && _isRequiredIfActive && _isActive
				&& (_isFieldEmptyInUi ?? Equals(_value, _emptyValue));
		}
	}
}
